/*
 * On the first Job call, starts one ASP.NET application domain over a temp folder holding the
 * example site's config, resources and every DLL beside the tests, with SqlServer serving a new
 * database on loopback port 14330 from a background thread; later calls reuse it. Job hands each
 * lambda to the Site object made in that domain, which runs it there and marshals the result back.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

using YABlog.Stubs;

namespace YABlog.Tests
{
    /// <summary>
    /// Hosts ASP.NET in-process over a copy of the example site, with the SQL Server stand-in
    /// on a fresh database where the site's conString points, and runs jobs inside that site.
    /// </summary>
    public class Site : MarshalByRefObject
    {
        static Site host;

        static Site Start()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            string dir = Path.Combine(Path.GetTempPath(), "yablog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            Directory.CreateDirectory(Path.Combine(dir, "App_GlobalResources"));
            File.Copy(Path.Combine(root, "example/Web.config"), Path.Combine(dir, "Web.config"));
            File.Copy(Path.Combine(root, "example/App_GlobalResources/Resources.resx"), Path.Combine(dir, "App_GlobalResources/Resources.resx"));
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
            }
            SqlServer server = new SqlServer(14330, Path.Combine(root, "YABlogDAL/sql/schema.sql"), Path.Combine(dir, "yablog.db"));
            new Thread(server.Run) { IsBackground = true }.Start();
            // The new domain loads Site from dir's bin folder, which is why the DLLs are copied
            // there first.
            Site site = (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", dir);
            // The first request compiles App_GlobalResources
            site.Run(() => { HttpRuntime.ProcessRequest(new SimpleWorkerRequest("Default.aspx", "", TextWriter.Null)); return 0; });
            return site;
        }

        public static T Job<T>(Func<T> job)
        {
            host = host ?? Start();
            return host.Run(job);
        }

        public T Run<T>(Func<T> job)
        {
            return job();
        }

        /// <summary>
        /// Returning null gives the remote Site no lease expiry, so Job calls made long after Start
        /// still reach it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
