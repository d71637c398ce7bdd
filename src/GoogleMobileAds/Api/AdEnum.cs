namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum specifying the banner position on the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Explicit values keep each position's number fixed.
        /// </summary>
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6
    }

    /// <summary>
    /// Targeting Demographic Gender enum.
    /// </summary>
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }

    public enum NativeAdType
    {
        /// <summary>
        /// The only native ad type defined.
        /// </summary>
        CustomTemplate
    }
}
