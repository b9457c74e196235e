/*
 * Business-layer wrapper over CategoriesDb. Each method makes one call on the shared catDb
 * instance. It either binds the returned category list to a Repeater or DropDownList, or passes a
 * lookup, rename or insert straight through and returns its result.
 */
using System.Web.UI.WebControls;

using YABlog.DAL;

namespace YABlog.BLL
{
    public class CategoriesAction
    {
        /// <summary>
        /// One data-access object per instance, reused by every method.
        /// </summary>
        CategoriesDb catDb = new CategoriesDb();

        public CategoriesAction()
        {
        }

        public void GetCategories(Repeater rep)
        {
            rep.DataSource = catDb.GetCategories();
            rep.DataBind();
        }

        public void GetCategories(DropDownList drp)
        {
            drp.DataSource = catDb.GetCategories();
            drp.DataTextField = "Category";
            // Text and value both name the category column, differing only in case, so the list
            // submits category names rather than ids.
            drp.DataValueField = "category";
            drp.DataBind();
        }

        public int GetCategoryIdByName(string catName)
        {
            return catDb.GetCategoryIdByName(catName);
        }

        public string GetCategoryNameById(int catId)
        {
            return catDb.GetCategoryNameById(catId);
        }

        public bool UpdateCategory(int id, string newName)
        {
            return catDb.UpdateCategory(id, newName);
        }

        public bool AddCategory(string name)
        {
            return catDb.AddCategory(name);
        }
    }
}
