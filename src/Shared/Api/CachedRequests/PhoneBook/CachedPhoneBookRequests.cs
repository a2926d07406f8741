/*
 * Caches phone book categories and, keyed by category id, each category's entries, and hands them
 * out as CachedPhoneBookCategory wrappers. Update returns a session request that fetches
 * categories and then the entries of each one. Save and Load write and read the same state as a
 * JSON array of objects, each object pairing a category with its entries.
 */
using System.IO;
using System.Json;
using Shared.Api.Requests.PhoneBook;
using Shared.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Api.CachedRequests.PhoneBook
{
	public class CachedPhoneBookRequests
	{
		private IEnumerable<JsonPhoneBookCategory> m_categories;
		private IDictionary<string, IEnumerable<JsonPhoneBookEntry>> m_entriesByCategory;

		#region SCreen requirements

		public IEnumerable<CachedPhoneBookCategory> Categories
		{
			// New wrappers are built on every enumeration, and all of them share the current
			// entries dictionary.
			get{ return m_categories.Select( c => new CachedPhoneBookCategory(c, m_entriesByCategory)); }
		}

		#endregion

		#region Constructor

		public CachedPhoneBookRequests() 
		{
			// Starts empty so that Categories and Save work before any Update or Load.
			m_categories = Enumerable.Empty<JsonPhoneBookCategory>();
			m_entriesByCategory = new Dictionary<string, IEnumerable<JsonPhoneBookEntry>>();
		}

		#endregion

		#region service methods

		public SessionRequest Update(ISession session)
		{
			return SessionRequest.Create(async cancellationToken =>
				{
					// Results stay in locals until every request is done, so a failure partway
					// through leaves the previous cache as it was.
					var categories = default(IEnumerable<JsonPhoneBookCategory>);
					var entriesByCategory = default(IDictionary<string, IEnumerable<JsonPhoneBookEntry>>);
                
					var categoryResponse = (SessionResponse<IEnumerable<JsonPhoneBookCategory>>)await PhoneBookRequests.RequestCategories(session).ToAwaitable(cancellationToken);
					var success = categoryResponse.Successful;
					if(success)
					{
						categories = categoryResponse.Result;
					
						entriesByCategory = new Dictionary<string, IEnumerable<JsonPhoneBookEntry>>();
						// Categories without an id stay in the list but get no entries. The
						// entries requests run one at a time, in category order.
						foreach(var category in categories.Where(v => v.Id.IsSet))
						{
							var entriesResponse = (SessionResponse<IEnumerable<JsonPhoneBookEntry>>)await PhoneBookRequests.RequestEntries(session,(string)category.Id).ToAwaitable(cancellationToken);
							success = entriesResponse.Successful;
							if(!success)
							{
								// The first failed entries request ends the loop and the whole
								// update.
								break;
							}
						
							entriesByCategory[(string)category.Id] = entriesResponse.Result;
						}
					}
				
					if(success)
					{
						// Both fields are replaced together, so the categories and their entries
						// always come from the same update.
						m_categories = categories;
						m_entriesByCategory = entriesByCategory;
					}
				
					return new SessionResponse(success);
				});
		}

		public void Save(Stream target)
		{
			// Each category's entries are looked up by its id.
			var json = new JsonArray(
				m_categories.Select(c => new JsonPhoneBookCacheEntry(new JsonObject()) { Category = c, Entries = m_entriesByCategory.GetOptional((string)c.Id) }.Json));

			target.SaveJson(json);
		}

		public static CachedPhoneBookRequests Load(Stream source)
		{
			var result = new CachedPhoneBookRequests();

			source.LoadJson()
				.Cast<JsonArray>()
				.Apply(j =>
					{
						var categories = new List<JsonPhoneBookCategory>();
						var entriesByCategory = new Dictionary<string, IEnumerable<JsonPhoneBookEntry>>();
						// Items that are not objects are skipped. An item without a category is
						// dropped, and its entries are kept only when the category has an id.
						foreach(var jsonEntry in j.OfType<JsonObject>().Select( v => new JsonPhoneBookCacheEntry(v)))
						{
							jsonEntry.Category.Apply(c =>
								{
									categories.Add(c);
									c.Id.Apply(id => entriesByCategory.SetOptional(id, jsonEntry.Entries));
								});
						}

						result.m_categories = categories;
						result.m_entriesByCategory = entriesByCategory;
					});

			return result;
		}

		/// <summary>
		/// Gives typed access to one object of the cache array, reading and writing straight
		/// through to Json under the keys "Category" and "Entries".
		/// </summary>
		private class JsonPhoneBookCacheEntry
		{
			private static readonly string categoryMapping = "Category";
			private static readonly string entriesMapping = "Entries";

			public JsonObject Json { get; private set; }
			public JsonPhoneBookCacheEntry(JsonObject value) { Json = value; }

			public Optional<JsonPhoneBookCategory> Category
			{
				get 
				{
					return Json.GetOptional(categoryMapping)
						.Cast<JsonObject>()
						.Map(v => new JsonPhoneBookCategory(v));
				}

				set
				{
					Json.SetOptional(categoryMapping, value.Map(v => v.Json));
				}
			}

			public Optional<IEnumerable<JsonPhoneBookEntry>> Entries
			{
				get 
				{
					return Json.GetOptional(entriesMapping)
						.Cast<JsonArray>()
						.Map(a => a.OfType<JsonObject>()
							.Select(v => new JsonPhoneBookEntry(v)));
				}
				set
				{
					Json.SetOptional(entriesMapping,
						value.Map(e =>
							new JsonArray(
								e.Select(v => v.Json))));
				}
			}
		}

		#endregion
	}
}
