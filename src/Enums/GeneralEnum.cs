namespace SchoolUI.Enums
{
    /// <summary>
    /// Placeholder texts of the pickers; Select is the "nothing chosen" entry.
    /// </summary>
    public enum GeneralEnum
    {
        Select
    }
}
