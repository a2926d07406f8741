/*
 * Lets the user choose a phone number from contacts and reports it through the Picked event.
 * RequestPick starts a filtered pick activity for result under this picker's request code. The
 * owning activity must forward its activity results to OnResult, which reads the number from the
 * returned URI.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Provider;
using Shared.Utils;
using System;
using System.Linq;
using System.Text;

namespace Shared.Data
{
    public class ContactPhonePicker : IContactPhonePicker
    {
        #region Methods
        public void RequestPick()
        {
            var intent = IntentChooser.CreateFilteredIntent(new Intent(Intent.ActionPick, ContactsContract.CommonDataKinds.Phone.ContentUri), Activity.PackageManager);
            Activity.StartActivityForResult(intent, RequestCode);
        }

        public void OnResult(int requestCode, Result resultCode, Intent intent)
        {
            // Results for other request codes are ignored and raise no event.
            if (requestCode == RequestCode)
            {
                if (resultCode == Result.Ok && intent?.Data != null)
                {
                    using (ICursor cursor = Activity.ContentResolver.Query(intent.Data, null, null, null, null))
                    {
                        // GetColumnIndex returns -1 when the column is absent, which the check
                        // below treats as no selection.
                        int phoneIdx = cursor.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.Number);
                        if (phoneIdx >= 0 && cursor.Count > 0)
                        {
                            //we fire the event with the 'data1' column from the cursor,
                            //which should have the data the user selected
                            cursor.MoveToFirst();
                            Picked?.Invoke(this, cursor.GetString(phoneIdx));
                            return;
                        }
                    }
                }
                // Cancelled picks, missing data, a missing number column or an empty cursor all
                // raise Picked with null.
                Picked?.Invoke(this, null);
            }
        }
        #endregion

        #region Constructor
        public ContactPhonePicker(Activity activity, int requestCode)
        {
            Activity = activity;
            RequestCode = requestCode;
        }
        #endregion

        #region Properties
        public event Action<IContactPhonePicker, string> Picked;
        public int RequestCode { get; }
        public Activity Activity { get; }
        #endregion
    }
}
