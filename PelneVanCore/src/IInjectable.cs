namespace PelneVan.Core;

/// <summary>
/// Marker: DI.Start registers every loaded type implementing it as a single instance under all its interfaces.
/// </summary>
public interface IInjectable
{
}
