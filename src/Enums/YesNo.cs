namespace SchoolUI.Enums
{
    /// <summary>
    /// The service's text flags ("Yes"/"No"); callers compare the lower-cased names.
    /// </summary>
    public enum YesNo
    {
        Yes,
        No
    }
}
