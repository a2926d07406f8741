namespace Shared.Api.Requests.Subscriber
{
    public enum SubscriberCallForwardingType
    {
        Unconditional,
        Always = Unconditional,
        Busy,
        NoReply,
        Parallel
    }
}
