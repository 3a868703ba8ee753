/*
 * Stores companies directly through the database and checks how the business layer lists a
 * network's companies, turns them into drop-down items, and decides whether a single company
 * exists.
 */
using System.Linq;
using obriLix.Business.Companies;
using egTracker.Data;
using Xunit;

namespace obriLix.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so tests that share the database
    /// don't overlap.
    /// </summary>
    [Collection("Database")]
    public class CompaniesTests
    {
        public CompaniesTests()
        {
            TestDatabase.Reset();
        }

        private static int AddCompany(int networkId, string name)
        {
            return Database.Insert("INSERT INTO companies (network_id, name) VALUES (@p0, @p1)", networkId, name);
        }

        [Fact]
        public void A_networks_companies_become_drop_down_items_sorted_by_name_after_All()
        {
            AddCompany(1, "Zeta");
            int acme = AddCompany(1, "Acme");
            AddCompany(2, "Other network");
            AddCompany(1, "Midway");

            var companies = Company.SelectCompanies(1);
            // Network 2's company is left out, and the rest keep the order they were stored in,
            // not name order.
            Assert.Equal(new[] { "Zeta", "Acme", "Midway" }, companies.Select(c => c.Name));
            Assert.Equal(new[] { "Zeta", "Acme", "Midway" }, Company.SelectCompanies_SelectListItem(1).Select(i => i.Text));

            var items = new Companies(companies).ToListOfSelectListItem(true);
            // With true, "[All]" comes first with value "0", and the companies follow sorted by
            // name, with Acme first.
            Assert.Equal(new[] { "[All]", "Acme", "Midway", "Zeta" }, items.Select(i => i.Text));
            Assert.Equal(new[] { "0", acme.ToString() }, items.Take(2).Select(i => i.Value));
            Assert.Equal(3, new Companies(companies).ToListOfSelectListItem(false).Count);
        }

        [Fact]
        public void A_company_exists_only_when_it_is_stored()
        {
            int acme = AddCompany(1, "Acme");

            var company = new Company(acme);
            Assert.True(company.Exists);
            Assert.Equal("Acme", company.Name);
            Assert.Equal(acme, company.Id);

            Assert.False(new Company(acme + 1).Exists);
        }
    }
}
