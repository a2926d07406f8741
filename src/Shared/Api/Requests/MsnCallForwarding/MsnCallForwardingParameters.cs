/*
 * Conditions under which MSN call forwarding applies: unconditional, busy or no reply.
 */
namespace Shared.Api.Requests.MsnCallForwarding
{
    public enum MsnCallForwardingType
    {
        Unconditional,
        Busy,
        NoReply
    }
}
