/// <summary>
/// Declares a callback that takes one AM Part and returns nothing.
/// </summary>
internal delegate void NameReverterDelegate(FakePlugin.AM.Part part);
