/*
 * Declares the YaBlog.BLL namespace, holding one empty class.
 */
namespace YaBlog.BLL {
    public class BlogPlaceholder {
        public BlogPlaceholder() {
        }
    }
}
