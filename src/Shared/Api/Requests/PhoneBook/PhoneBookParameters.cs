/*
 * Phone book enumerations: the type of a stored number and the category a phone book entry belongs
 * to.
 */
namespace Shared.Api.Requests.PhoneBook
{
    public enum PhoneBookNumberType
    {
        Userdefined,
        Business,
        Private,
        Mobile,
        FaxBusiness,
        FaxPrivate
    }

    public enum PhoneBookCategoryType
    {
        Standard,
        HandsetS,
        HandsetL,
        PhoneBook
    }
}
