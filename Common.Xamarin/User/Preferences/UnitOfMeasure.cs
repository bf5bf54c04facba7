namespace Common.Xamarin.User.Preferences
{
    /// <summary>
    /// Temperature unit. Fahrenheit and Celsius are the values of the loggers' unit status bit;
    /// Metric and Imperial name a whole system of units.
    /// </summary>
    public enum UnitOfMeasure
    {
        Fahrenheit = 0,
        Celsius = 1,
        Metric = 2,
        Imperial = 3
    }

    public enum PressureUnitOfMeasure
    {
        Millibars,
        InchesMercury,
        MillimetersMercury
    }
}
