namespace Seltefen.Core;

/// <summary>
/// Entry point with an empty body, so running this assembly directly does nothing.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
    }
}
