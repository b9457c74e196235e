/*
 * Plain data holder for one blog entry, whose properties read and write private fields with no
 * checks. EntriesAction.GetEntryDetails fills it, taking Category from a lookup by CAT_ID.
 */
using System;

namespace YABlog.BLL
{
    public class EntryBO
    {
        private int id;
        private string subject;
        private string body;
        private int cat_id;
        private string catName;
        private DateTime date;

        public EntryBO()
        {
            // new DateTime() equals DateTime.MinValue, which Date returns until something sets it.
            date = new DateTime();
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public int CAT_ID
        {
            get { return cat_id; }
            set { cat_id = value; }
        }
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// Backed by catName, the category's name, while CAT_ID holds the numeric id.
        /// </summary>
        public string Category
        {
            get { return catName; }
            set { catName = value; }
        }
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
    }
}
