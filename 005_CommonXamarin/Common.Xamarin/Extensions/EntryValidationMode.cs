namespace Common.Xamarin.Extensions
{
    /// <summary>
    /// When an entry's rules act. HardValidation refuses, as it is typed, any text a check rejects
    /// (the entry keeps its previous text). Always lets the text be typed and puts it right when
    /// editing ends (Completed or Unfocused): the corrections (rounding, clamping) are applied and
    /// text a check rejects is put back to the last accepted text. In both modes the corrections run
    /// when editing ends.
    /// </summary>
    public enum EntryValidationMode
    {
        Always,
        HardValidation
    }
}
