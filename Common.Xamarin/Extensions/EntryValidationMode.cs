namespace Common.Xamarin.Extensions
{
    /// <summary>
    /// When an entry's check acts. HardValidation refuses, as it is typed, any text the check rejects
    /// (the entry keeps its previous text); Always leaves the typing alone. In both modes the
    /// corrections (rounding, clamping) are applied when editing ends (Completed or Unfocused).
    /// </summary>
    public enum EntryValidationMode
    {
        Always,
        HardValidation
    }
}
