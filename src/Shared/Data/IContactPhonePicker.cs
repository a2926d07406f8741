/*
 * Contact phone picker: RequestPick starts a pick, and the Picked event reports the picker and a
 * string.
 */
using System;

namespace Shared.Data
{
    public interface IContactPhonePicker
    {
        event Action<IContactPhonePicker, string> Picked;

        void RequestPick();
    }
}
