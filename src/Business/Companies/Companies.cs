/*
 * Wraps a list of Company objects and turns it into dropdown items for an MVC view. Each company
 * becomes a SelectListItem, the items are sorted by their text, and an optional leading entry for
 * all companies can be added.
 */
namespace obriLix.Business.Companies
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;

    public class Companies
    {
        // Properties
        public List<Company> List
        {
            get
            {
                return this._list;
            }
            set
            {
                this._list = value;
            }
        }

        // Fields
        private List<Company> _list = new List<Company>();

        // Constructors
        public Companies(List<Company> list)
        {
            this._list = list;
        }

        // Methods
        public List<SelectListItem> ToListOfSelectListItem(bool All)
        {
            // Companies are converted before sorting, so the order follows Text, which holds the
            // company name, using the default string comparison of LINQ orderby.
            List<SelectListItem> list = (from l in this.List.ConvertAll(Company.Company2SelectListItem) orderby l.Text ascending select l).ToList<SelectListItem>();
            if (All)
            {
                // This entry is inserted after sorting, so "[All]" always stays first. Its value
                // "0" lies outside the ids that Company.Exists accepts.
                list.Insert(0, new SelectListItem { Text = "[All]", Value = "0" });
            }
            return list;
        }
    }
}
