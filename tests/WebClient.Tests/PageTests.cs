using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WebClient.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    /// <summary>One test per screen, through Default.aspx as ASP.NET serves it</summary>
    [Collection("site")]
    public class PageTests
    {
        private readonly Site site;

        public PageTests(Site site)
        {
            this.site = site;
            site.Service.Reset();
            site.NewSession();
        }

        [Fact]
        public void FirstPageListsTheServiceTasks()
        {
            string html = site.Get("Default.aspx");
            Assert.Contains("Alpha", html);
            Assert.Contains("Images/TaskRunning.png' id='BetaImage'", html);
            Assert.NotEmpty(site.Service.CallsTo("http_func_handshake"));
        }
    }
}
