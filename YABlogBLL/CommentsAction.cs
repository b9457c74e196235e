/*
 * Business-layer access to comments through one CommentsDb instance. It binds an entry's comments
 * to a Repeater and returns their count, or adds a comment for an entry.
 */
using System.Data;
using System.Web.UI.WebControls;

using YABlog.DAL;

namespace YABlog.BLL
{
    public class CommentsAction
    {
        CommentsDb comDb = new CommentsDb();
       
        public CommentsAction()
        {            
        }

        public int GetCommentsByEntry(int id, Repeater rep)
        {
            DataTable tbl = comDb.GetCommentsByEntry(id);
            // The count comes from this first query, and the repeater is bound to a second call
            // for the same entry id.
            int count = tbl.Rows.Count;
            rep.DataSource = comDb.GetCommentsByEntry(id);
            rep.DataBind();
            return count;                       
        }

        public bool AddComment(int bid, string name, string comment)
        {
            return comDb.AddComment(bid, name, comment);
        }
    }
}
