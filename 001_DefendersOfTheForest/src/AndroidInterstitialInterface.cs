/// <summary>
/// Plain enums of ad settings for gender, placement, mockup style, month, orientation and size;
/// none sets explicit values, so each counts from zero in declaration order.
/// </summary>
public enum AdGender
{
    UNKNOWN,
    MALE,
    FEMALE
}

public enum AdHorizontalPosition
{
    CENTER_HORIZONTAL,
    LEFT,
    RIGHT
}

public enum AdMockupStyle
{
    DARK,
    LIGHT
}

public enum AdMonth
{
    JANUARY,
    FEBRUARY,
    MARCH,
    APRIL,
    MAY,
    JUNE,
    JULY,
    AUGUST,
    SEPTEMBER,
    OCTOBER,
    NOVEMBER,
    DECEMBER
}

public enum AdOrientation
{
    HORIZONTAL,
    VERTICAL
}

public enum AdSize
{
    BANNER,
    IAB_MRECT,
    IAB_BANNER,
    IAB_LEADERBOARD,
    SMART_BANNER
}

public enum AdVerticalPosition
{
    CENTER_VERTICAL,
    TOP,
    BOTTOM
}
