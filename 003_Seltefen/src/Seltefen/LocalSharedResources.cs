namespace Seltefen
{
    /// <summary>
    /// Marker type for the shared string localizer (IStringLocalizer&lt;LocalSharedResources&gt;).
    /// </summary>
    public class LocalSharedResources
    {
    }
}
