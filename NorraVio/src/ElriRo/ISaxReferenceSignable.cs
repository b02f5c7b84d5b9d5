namespace NorraVio.ElriRo
{
    /// <summary>
    /// An object that a key file is read into and whose data is signed.
    /// </summary>
    internal interface ISaxReferenceSignable : ZenlaVan.ISaxReference, ISignable
    {
    }
}
