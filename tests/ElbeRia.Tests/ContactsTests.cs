/*
 * Checks that the contact provider keys contacts by e-mail address regardless of case, so the
 * later contact's name takes the first slot, and that filtering matches the search text regardless
 * of case.
 */
using System.Linq;
using ElbeRia.Models;
using Xunit;

namespace ElbeRia.Tests
{
	public class ContactsTests
	{
		[Fact]
		public void ContactsAreKeyedByEmailAndFilteredBySearchText()
		{
			var provider = new FBContactsProvider();
			provider.AddToContactsList(new FBContact { Name = "Ann", Email = "ann@example.org" });
			provider.AddToContactsList(new FBContact { Name = "Annie", Email = "ANN@example.org" });
			provider.AddToContactsList(new FBContact { Name = "Bob", Email = "bob@example.org" });
			Assert.Equal(2, provider.AllContacts.Count);
			Assert.Equal("Annie", provider.AllContacts[0].Name);

			provider.SearchText = "BOB";
			provider.FilterContacts();
			Assert.Equal(new[] { "bob@example.org" }, provider.SearchContacts.Select(c => c.Email));
		}
	}
}
