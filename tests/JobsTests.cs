/*
 * Drives the blog's business-layer classes end to end against the database by handing each lambda
 * to Site.Job and comparing the array it returns with an expected array, so one Assert.Equal
 * covers several observations. Every test shares one hosted site and one database file for the
 * whole run, so rows left by one test are seen by the rest. The tests therefore use category names
 * no other test uses, measure entry counts as differences, and put back the metadata and admin
 * password they change.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using Xunit;

using YABlog.BLL;

namespace YABlog.Tests
{
    /// <summary>
    /// One test for each job of the BLL, then the rules they rest on. Each lambda runs in the
    /// hosted site's AppDomain, so it captures nothing and returns plain values.
    /// </summary>
    public class JobsTests
    {
        // Runs in the site: posts an entry under a new category and returns the entry's id
        static int Post(string category, string subject, string body)
        {
            // The category is added first because InsertEntry looks it up by name. Each caller
            // passes a name no other test uses, so the new entry is the only row of its category
            // and Rows[0] is that entry.
            new CategoriesAction().AddCategory(category);
            new EntriesAction().InsertEntry(category, subject, body);
            return (int)new EntriesAction().GetEntryListByCategoryId(new CategoriesAction().GetCategoryIdByName(category)).Rows[0]["id"];
        }

        [Fact]
        public void GetCategories()
        {
            Assert.Equal(new object[] { true, "Listed", "Listed", true }, Site.Job(() =>
            {
                CategoriesAction cats = new CategoriesAction();
                cats.AddCategory("Listed");
                Repeater rep = new Repeater();
                DropDownList drp = new DropDownList();
                cats.GetCategories(rep);
                cats.GetCategories(drp);
                // Equal item counts show both controls were bound from the same categories. The
                // expected array requires the category just added to be the drop-down's last item.
                ListItem last = drp.Items[drp.Items.Count - 1];
                // The drop-down's value is the name that InsertEntry takes
                return new object[] { rep.Items.Count == drp.Items.Count, last.Text, last.Value, new EntriesAction().InsertEntry(last.Value, "Picked", "Body") };
            }));
        }

        [Fact]
        public void GetCategoryIdByNameAndNameById()
        {
            Assert.Equal(new object[] { true, "Second" }, Site.Job(() =>
            {
                CategoriesAction cats = new CategoriesAction();
                cats.AddCategory("First");
                cats.AddCategory("Second");
                // Two names make the check meaningful: the ids must differ, and the lookup by id
                // must return the later name rather than any row.
                int id = cats.GetCategoryIdByName("Second");
                return new object[] { id != cats.GetCategoryIdByName("First"), cats.GetCategoryNameById(id) };
            }));
        }

        [Fact]
        public void AddCategory()
        {
            Assert.Equal(new object[] { true, "News" }, Site.Job(() =>
            {
                CategoriesAction cats = new CategoriesAction();
                return new object[] { cats.AddCategory("News"), cats.GetCategoryNameById(cats.GetCategoryIdByName("News")) };
            }));
        }

        [Fact]
        public void UpdateCategory()
        {
            Assert.Equal(new object[] { true, "Renamed" }, Site.Job(() =>
            {
                CategoriesAction cats = new CategoriesAction();
                cats.AddCategory("To rename");
                int id = cats.GetCategoryIdByName("To rename");
                return new object[] { cats.UpdateCategory(id, "Renamed"), cats.GetCategoryNameById(id) };
            }));
        }

        [Fact]
        public void InsertEntry()
        {
            Assert.Equal(new object[] { true, "Posted" }, Site.Job(() =>
            {
                new CategoriesAction().AddCategory("Posts");
                bool done = new EntriesAction().InsertEntry("Posts", "Posted", "Body");
                int id = new CategoriesAction().GetCategoryIdByName("Posts");
                return new object[] { done, new EntriesAction().GetEntryListByCategoryId(id).Rows[0]["Subject"] };
            }));
        }

        [Fact]
        public void UpdateEntry()
        {
            Assert.Equal(new object[] { true, "Final", "New", "Edited", true }, Site.Job(() =>
            {
                int id = Post("Drafts", "Draft", "Old");
                new CategoriesAction().AddCategory("Edited");
                // The entry moves to a second category by name while keeping its id, and the date
                // read back must lie within a minute of the site's clock.
                bool done = new EntriesAction().UpdateEntry(id, "Edited", "Final", "New");
                EntryBO entry = new EntriesAction().GetEntryDetails(id);
                return new object[] { done, entry.Subject, entry.Body, entry.Category, Math.Abs((entry.Date - DateTime.Now).TotalMinutes) < 1 };
            }));
        }

        [Fact]
        public void GetEntryList()
        {
            Assert.Equal(new[] { true, true }, Site.Job(() =>
            {
                Post("Listing", "Listed", "Body");
                Repeater rep = new Repeater();
                new EntriesAction().GetEntryList(rep);
                // -1 is passed as the count over all categories, as GetEntriesCount below shows,
                // so the Repeater is expected to list every entry in the database.
                return new[] { rep.Items.Count > 0, rep.Items.Count == new EntriesAction().GetEntriesCount(-1) };
            }));
        }

        [Fact]
        public void GetEntriesCount()
        {
            Assert.Equal(new[] { 2, 2 }, Site.Job(() =>
            {
                EntriesAction entries = new EntriesAction();
                int before = entries.GetEntriesCount(-1);
                int catId = new EntriesAction().GetEntryDetails(Post("Counted", "One", "Body")).CAT_ID;
                entries.InsertEntry("Counted", "Two", "Body");
                // Other tests add entries too, so the total is measured as a difference. Two posts
                // under Counted raise it by 2 and give the category count 2, with the category id
                // read from the first post's details.
                return new[] { entries.GetEntriesCount(-1) - before, entries.GetEntriesCount(catId) };
            }));
        }

        [Fact]
        public void GetEntryDetails()
        {
            // A body longer than 4000 characters, as a long post has
            Assert.Equal(new object[] { true, "Details", "Detailed", new string('b', 5000) }, Site.Job(() =>
            {
                int id = Post("Details", "Detailed", new string('b', 5000));
                EntryBO entry = new EntriesAction().GetEntryDetails(id);
                return new object[] { entry.ID == id, entry.Category, entry.Subject, entry.Body };
            }));
        }

        [Fact]
        public void GetEntryListByCategoryId()
        {
            Assert.Equal(new[] { "Kept" }, Site.Job(() =>
            {
                Post("Other", "Left out", "Body");
                // The post under Other must be left out, so the list has to filter by category id
                // rather than return every entry.
                int catId = new EntriesAction().GetEntryDetails(Post("Mine", "Kept", "Body")).CAT_ID;
                DataTable list = new EntriesAction().GetEntryListByCategoryId(catId);
                return Array.ConvertAll(list.Select(), row => (string)row["Subject"]);
            }));
        }

        [Fact]
        public void GetCommentsByEntry()
        {
            Assert.Equal(new[] { 2, 2, 0 }, Site.Job(() =>
            {
                int talked = Post("Discussed", "Talked about", "Body");
                CommentsAction comments = new CommentsAction();
                comments.AddComment(talked, "Ann", "First");
                comments.AddComment(talked, "Bob", "Second");
                Repeater rep = new Repeater();
                int count = comments.GetCommentsByEntry(talked, rep);
                // The two comments must show both as GetCommentsByEntry's return and as the bound
                // Repeater's item count, and a new entry with no comments must give 0.
                return new[] { count, rep.Items.Count, comments.GetCommentsByEntry(Post("Quiet", "Quiet", "Body"), new Repeater()) };
            }));
        }

        [Fact]
        public void AddComment()
        {
            Assert.Equal(new object[] { true, "Ann: Nice post" }, Site.Job(() =>
            {
                int id = Post("Commented", "Entry", "Body");
                bool done = new CommentsAction().AddComment(id, "Ann", "Nice post");
                Repeater rep = new Repeater();
                new CommentsAction().GetCommentsByEntry(id, rep);
                // The cast requires the comments to be bound as rows of a DataTable or DataView
                // with Name and Comment columns.
                DataRowView row = (DataRowView)rep.Items[0].DataItem;
                return new object[] { done, row["Name"] + ": " + row["Comment"] };
            }));
        }

        [Fact]
        public void GetMetaData()
        {
            // The expected names are the database's starting metadata, which UpdateMetaData
            // restores after its change.
            Assert.Equal(new[] { "YABlog", "Yet another blog" }, Site.Job(() =>
            {
                MetaDataBO meta;
                // Requests at the same time each read it on their own connection
                Parallel.For(0, 20, i => new MetaDataAction().GetMetaData(out meta));
                // meta is written by every parallel call, so it is read once more here to make the
                // result come from one finished call.
                new MetaDataAction().GetMetaData(out meta);
                return new[] { meta.SITENAME, meta.SUBTITLE };
            }));
        }

        [Fact]
        public void UpdateMetaData()
        {
            Assert.Equal(new object[] { true, "Renamed blog", "New subtitle" }, Site.Job(() =>
            {
                MetaDataAction action = new MetaDataAction();
                MetaDataBO original, changed;
                action.GetMetaData(out original);
                bool done = action.UpdateMetaData(new MetaDataBO { SITENAME = "Renamed blog", SUBTITLE = "New subtitle" });
                action.GetMetaData(out changed);
                action.UpdateMetaData(original);
                return new object[] { done, changed.SITENAME, changed.SUBTITLE };
            }));
        }

        [Fact]
        public void ValidateUser()
        {
            // The schema's user; false for an unknown name and for a wrong password
            Assert.Equal(new[] { true, false, false }, Site.Job(() =>
            {
                UserActions users = new UserActions();
                return new[] { users.ValidateUser("admin", "admin"), users.ValidateUser("nobody", "admin"), users.ValidateUser("admin", "wrong") };
            }));
        }

        [Fact]
        public void UpdateUserDetails()
        {
            Assert.Equal(new[] { true, true, false }, Site.Job(() =>
            {
                UserActions users = new UserActions();
                bool[] results = { users.UpdateUserDetails("admin", "s3cret"), users.ValidateUser("admin", "s3cret"), users.ValidateUser("admin", "admin") };
                // The three results are taken before the password goes back to admin, which
                // ValidateUser relies on. The last result shows the old password stops working.
                users.UpdateUserDetails("admin", "admin");
                return results;
            }));
        }

        [Fact]
        public void EncryptAndDecrypt()
        {
            string[] texts = Site.Job(() =>
            {
                // Only the round trip is checked, and that the cipher differs from the text, not
                // the cipher's form.
                string cipher = EncryptionManager.Encrypt("pass word");
                return new[] { cipher, EncryptionManager.Decrypt(cipher) };
            });
            Assert.NotEqual("pass word", texts[0]);
            Assert.Equal("pass word", texts[1]);
        }

        [Fact]
        public void WriteJobsReturnFalseWhenNoRowChanges()
        {
            Assert.Equal(new[] { false, false, false }, Site.Job(() =>
            {
                // Id -5 and the user nobody match no row. The category Unchanged exists so that
                // the id is the only unmatched value UpdateEntry gets.
                new CategoriesAction().AddCategory("Unchanged");
                return new[]
                {
                    new CategoriesAction().UpdateCategory(-5, "Nothing"),
                    new EntriesAction().UpdateEntry(-5, "Unchanged", "Nothing", "Nothing"),
                    new UserActions().UpdateUserDetails("nobody", "pass")
                };
            }));
        }

        [Fact]
        public void UnknownCategoryNameFailsAndPostsNothing()
        {
            // Each step runs as its own job, so the count is taken again after the insert throws
            // IndexOutOfRangeException out of the site's domain. An equal count shows the failed
            // insert added no entry.
            int before = Site.Job(() => new EntriesAction().GetEntriesCount(-1));
            Assert.Throws<IndexOutOfRangeException>(() => Site.Job(() => new EntriesAction().InsertEntry("Missing", "Lost", "Body")));
            Assert.Equal(before, Site.Job(() => new EntriesAction().GetEntriesCount(-1)));
        }
    }
}
