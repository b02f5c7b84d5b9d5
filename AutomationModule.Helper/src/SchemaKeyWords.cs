namespace AutomationModule.Helper
{
    /// <summary>
    /// The key words of a script's definition JSON: parameter types in lower case, and the two
    /// sub-properties of a file parameter.
    /// </summary>
    public static class SchemaKeyWords
    {
        public const string StringType = "string";

        public const string ObjectType = "object";

        public const string ArrayType = "array";

        public const string FileType = "file";

        public const string Filename = "filename";

        public const string Description = "description";
    }
}
