/*
 * Internal enumeration of group states: disabled, enabled or fixed enabled.
 */
namespace Shared.Api.Requests.Group
{
    internal enum GroupState
    {
        Disabled,
        Enabled,
        FixedEnabled
    }
}
