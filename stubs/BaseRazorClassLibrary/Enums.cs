// Stand-in for the portal's shared library.
namespace BaseRazorClassLibrary.Enums;

public enum NoticeType
{
    Info,
    Information
}

public enum IconType
{
    Info,
    Warning
}
