using System;
using System.Collections.Generic;
using System.Linq;
using egTracker.Data;

namespace obriLixData.Companies
{
    /// <summary>
    /// Reads the companies that the web application stores for each network.
    /// </summary>
    public class Repostitory
    {
        public class CompanyDetails
        {
            public int Id;
            public string Name;
        }

        /// <summary>
        /// A missing company gives a new CompanyDetails, whose Id is 0.
        /// </summary>
        public CompanyDetails GetCompanyDetails(int companyId)
        {
            return Database.Query("SELECT id, name FROM companies WHERE id = @p0", Read, companyId).FirstOrDefault() ?? new CompanyDetails();
        }

        /// <summary>
        /// The network's companies in the order they were stored.
        /// </summary>
        public List<CompanyDetails> FindAllCompanies(int networkId)
        {
            return Database.Query("SELECT id, name FROM companies WHERE network_id = @p0 ORDER BY id", Read, networkId);
        }

        private static CompanyDetails Read(System.Data.IDataRecord r)
        {
            return new CompanyDetails { Id = Convert.ToInt32(r["id"]), Name = (string)r["name"] };
        }
    }
}
