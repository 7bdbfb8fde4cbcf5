/*
 * Declares contracts for data naming, JSON serialization and data-directory lookup; the last two
 * extend IInjectable, so DI registers them as singletons.
 */
namespace PelneVan.Core;
public interface INetworkData
{
    string DataName { get; }
}
public interface IJSONSerializer : IInjectable
{
    string ToString(object obj);
    T ToObject<T>(string jsonString);
}
public interface IGetDataDir : IInjectable
{
    string Work();
}
