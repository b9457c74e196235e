/*
 * Plain holder for the site name and subtitle that MetaDataAction fills from the data layer and
 * passes back to it, with no checks.
 */
namespace YABlog.BLL
{
    public class MetaDataBO
    {
        private string siteName;
        private string subtitle;

        public MetaDataBO()
        {
        }

        public string SITENAME
        {
            get { return siteName; }
            set { siteName = value; }
        }

        public string SUBTITLE
        {
            get { return subtitle; }
            set { subtitle = value; }
        }
    }
}
