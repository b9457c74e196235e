/*
 * Business-layer operations on blog entries, using data-access objects created with each instance.
 * Inserts and updates take a category name and resolve it to an id through CategoriesDb before
 * calling EntriesDb. Reads bind the entry list, count rows, or build an EntryBO from a detail
 * query, with a second lookup for the category name.
 */
using System;
using System.Web.UI.WebControls;
using System.Data;

using YABlog.DAL;

namespace YABlog.BLL
{
    public class EntriesAction
    {
        EntriesDb entDb = new EntriesDb();
        CategoriesDb catDb = new CategoriesDb();
        CommentsDb comDb = new CommentsDb();
        
        public EntriesAction()
        {
        }

        public bool InsertEntry(string catName, string sub, string body)
        {
            return entDb.AddEntry(catDb.GetCategoryIdByName(catName), sub, body);
        }

        public bool UpdateEntry(int id, string catName, string sub, string body)
        {
            return entDb.UpdateEntry(id, catDb.GetCategoryIdByName(catName), sub, body);
        }

        public void GetEntryList(Repeater rep)
        {
            rep.DataSource = entDb.GetEntryList();
            rep.DataBind();
        }

        public int GetEntriesCount(int Cat_id)
        {
            int count = 0;

            // -1 stands for all categories, so the full entry list is counted instead of one
            // category's list.
            if (Cat_id == -1)
            {
                count = entDb.GetEntryList().Rows.Count;
            }
            else
            {
                count = entDb.GetEntryListByCategoryId(Cat_id).Rows.Count;
            }
            return count;
        }
              
        public EntryBO GetEntryDetails(int id)
        {
            DataTable tbl = entDb.GetEntryDetails(id);
            EntryBO entry = new EntryBO();
            // Only the first row is read; an id with no matching row makes Rows[0] throw.
            entry.ID = (int)tbl.Rows[0]["id"];
            entry.CAT_ID = (int)tbl.Rows[0]["Cat_id"];
            entry.Body = tbl.Rows[0]["Body"].ToString();
            entry.Subject = tbl.Rows[0]["Subject"].ToString();
            // The date goes through its string form and is parsed by Convert.ToDateTime with the
            // current culture.
            entry.Date = Convert.ToDateTime(tbl.Rows[0]["Date"].ToString());
            entry.Category = catDb.GetCategoryNameById(entry.CAT_ID);
            return entry;
        }

        public DataTable GetEntryListByCategoryId(int id)
        {
            return entDb.GetEntryListByCategoryId(id);
        }

    }
}
