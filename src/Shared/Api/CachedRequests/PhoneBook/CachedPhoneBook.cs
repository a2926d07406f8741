/*
 * Read-only wrappers expose phone book JSON categories, entries and numbers as Optional-valued
 * properties. A category gets its entries either directly or by looking up its own Id in a
 * dictionary of entries grouped by category id. Entries and numbers are produced by lazy Select
 * calls, so each enumeration builds fresh wrapper objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Api.Requests.PhoneBook;
using Shared.Utils;

namespace Shared.Api.CachedRequests.PhoneBook
{
    public class CachedPhoneBookCategory
    {
        private readonly JsonPhoneBookCategory m_value;

        public CachedPhoneBookCategory(JsonPhoneBookCategory value, IEnumerable<CachedPhoneBookEntry> entries)
        {
            m_value = value;
            Entries = entries;
        }

        /// <summary>
        /// Finds this category's entries by its Id; when that lookup yields null (no id, or no
        /// dictionary key), the ?? falls back to an empty sequence, so Entries is never null.
        /// </summary>
        public CachedPhoneBookCategory(JsonPhoneBookCategory value, IDictionary<string, IEnumerable<JsonPhoneBookEntry>> entriesByCategory)
            : this(value, (value.Id.Map(id => entriesByCategory.GetOptional(id)).Value ?? Enumerable.Empty<JsonPhoneBookEntry>()).Select(v => new CachedPhoneBookEntry(v)))
        {
        }

        public Optional<string> Id => m_value.Id;

        public Optional<string> Name => m_value.Name;

        public Optional<bool> Default => m_value.Default;

        public Optional<PhoneBookCategoryType> Type => m_value.Type;

        public IEnumerable<CachedPhoneBookEntry> Entries { get; }
    }

    public class CachedPhoneBookEntry
    {
        private readonly JsonPhoneBookEntry m_value;

        public CachedPhoneBookEntry(JsonPhoneBookEntry value)
        {
            m_value = value;
        }

        public Optional<string> Id => m_value.Id;

        public Optional<string> Surname => m_value.Surname;

        public Optional<string> GivenName => m_value.GivenName;

        public Optional<string> Company => m_value.Company;

        public Optional<string> DisplayName => m_value.DisplayName;

        /// <summary>
        /// Each enumeration wraps the underlying numbers again, so wrappers from separate
        /// enumerations are distinct objects.
        /// </summary>
        public IEnumerable<CachedPhoneBookNumber> Numbers => m_value.Numbers.Select(v => new CachedPhoneBookNumber(v));
    }

    public class CachedPhoneBookNumber
    {
        private readonly JsonPhoneBookNumber m_value;

        public CachedPhoneBookNumber(JsonPhoneBookNumber value)
        {
            m_value = value;
        }

        public Optional<string> Number => m_value.Number;

        public Optional<PhoneBookNumberType> Type => m_value.Type;
    }
}
