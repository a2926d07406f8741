/*
 * Subscriber call forwarding conditions, adding Parallel to the unconditional, busy and no-reply
 * cases.
 */
namespace Shared.Api.Requests.Subscriber
{
    public enum SubscriberCallForwardingType
    {
        Unconditional,
        Busy,
        NoReply,
        Parallel
    }
}
