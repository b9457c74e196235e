/*
 * Moves the site name and subtitle between a MetaDataBO and one MetaDataDb instance.
 */
using System.Data;

using YABlog.DAL;
using YaBlog.BLL;

namespace YABlog.BLL
{
    public class MetaDataAction
    {
        MetaDataDb metaDb = new MetaDataDb();

        public MetaDataAction()
        {
        }

        public void GetMetaData(out MetaDataBO meta)
        {
            DataTable tbl = metaDb.GetMetaData();
            meta = new MetaDataBO();
            // Columns are read by position from the first row: first the site name, then the
            // subtitle.
            meta.SITENAME = tbl.Rows[0][0].ToString();
            meta.SUBTITLE = tbl.Rows[0][1].ToString();
        }

        public bool UpdateMetaData(MetaDataBO meta)
        {
            return metaDb.UpdateMetaData(meta.SITENAME, meta.SUBTITLE);
        }

    }
}
