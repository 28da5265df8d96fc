/// <summary>
/// Holds constant strings recording the Fody weaver and PropertyChanged add-in.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "3.1.3.0";

    internal const string PropertyChanged = "2.5.8.0";
}
