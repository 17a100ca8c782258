namespace Renvetec.Api.Common
{
    /// <summary>
    /// None is 0, so it applies until Raw or Composed is set.
    /// </summary>
    public enum PathKind
    {
        None,
        // This will determine a path without any change
        Raw,
        // This will determine a path by using the file server URI
        Composed
    }
}
