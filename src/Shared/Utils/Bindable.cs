/*
 * Change-notification delegates that receive the bindable instance plus its old and new values,
 * untyped or typed.
 */
namespace Shared.Utils
{
    public delegate void BindableChangedHandler(Bindable instance, object oldValue, object newValue);

    public delegate void BindableChangedHandler<V>(Bindable<V> instance, V oldValue, V newValue);
}
