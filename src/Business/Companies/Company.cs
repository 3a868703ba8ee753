/*
 * Presents a company on the business side, backed by a CompanyDetails record from the data
 * repository. The id constructor loads one record, and SelectCompanies wraps every record found
 * for a network. Id and Name read straight through to that record, and the static converter turns
 * companies into dropdown items for views.
 */
namespace obriLix.Business.Companies
{
    using obriLixData.Companies;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;

    public class Company
    {
        // Methods
        public Company()
        {
            this._data = new Repostitory.CompanyDetails();
        }

        private Company(Repostitory.CompanyDetails data)
        {
            this._data = data;
        }

        public Company(int companyId)
        {
            Repostitory repostitory = new Repostitory();
            // The returned record is kept as is. Id, Name and Exists all dereference it, so a null
            // result would make them throw.
            this._data = repostitory.GetCompanyDetails(companyId);
        }

        public static SelectListItem Company2SelectListItem(Company c)
        {
            // The id is written with ToString, so the item value is the decimal id, which a caller
            // can parse back to an int.
            return new SelectListItem { Text = c.Name, Value = c.Id.ToString() };
        }

        private static Company _data2Company(Repostitory.CompanyDetails d)
        {
            return new Company(d);
        }

        public static List<Company> SelectCompanies(int networkId)
        {
            Repostitory repostitory = new Repostitory();
            return (from s in repostitory.FindAllCompanies(networkId) select _data2Company(s)).ToList<Company>();
        }

        public static List<SelectListItem> SelectCompanies_SelectListItem(int networkId)
        {
            return SelectCompanies(networkId).ConvertAll(Company2SelectListItem);
        }

        // Properties
        public bool Exists
        {
            get
            {
                // Only a positive id counts as existing. An id of zero or below is reported as
                // missing.
                return (this._data.Id > 0);
            }
        }

        public int Id
        {
            get
            {
                return this._data.Id;
            }
        }

        public string Name
        {
            get
            {
                return this._data.Name;
            }
        }

        // Fields
        private Repostitory.CompanyDetails _data;
    }
}
