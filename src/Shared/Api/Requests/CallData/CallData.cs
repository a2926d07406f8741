/*
 * Direction of a call record, with Unknown as the default zero value.
 */
namespace Shared.Api.Requests.CallData
{
    public enum CallDirection
    {
        Unknown,
        Incomming,
        Outgoing
    }
}
