/*
 * Tests the promotion handler over HTTP against a site launched by the repository's start script.
 * Site is an xUnit class fixture: one instance starts the site with the test rows and later stops
 * it, sends GET actions and config POSTs to Promotion.ashx, and splits each reply into lines. All
 * tests share that site, its data and its config file, so clicks and settings posted by one test
 * remain for the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Xunit;

namespace EvreTix.Promotion.Tests
{
    // The site started as the README starts it, with the tests' rows (data.sql): members 1 > 2 > 3 > 4 in a
    // referral tree, 5 and 9 without a referrer; settled orders 50, 100, 200, 400 of members 1 to 4, an unsettled
    // one of 2; clicks 1, 2, 3, 4 of members 1 to 4.
    public class Site : IDisposable
    {
        private readonly HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        public Site()
        {
            Start("tests/data.sql");
        }

        public void Dispose()
        {
            Start("stop");
        }

        private static void Start(string argument)
        {
            ProcessStartInfo info = new ProcessStartInfo("bash", "start " + argument);
            // This is four folders above the test binaries, which is where the start script is run
            // through bash.
            info.WorkingDirectory = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
            Process start = Process.Start(info);
            start.WaitForExit();
            if (start.ExitCode != 0) throw new Exception("./start " + argument + " failed");
        }

        public string[] Get(string query)
        {
            // Trimming the final newline stops Split from adding an empty last line.
            return client.GetStringAsync("Promotion.ashx?action=" + query).Result.TrimEnd('\n').Split('\n');
        }

        public string Post(params string[] settings)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Each setting is split at '=' into a key and a value, and a repeated key keeps its
            // last value, which lets a test override one entry of Layers.
            foreach (string setting in settings) form[setting.Split('=')[0]] = setting.Split('=')[1];
            return client.PostAsync("Promotion.ashx?action=config", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }
    }

    public class PromotionTests : IClassFixture<Site>
    {
        /// <summary>
        /// Switches on sale, click and guide commission: sale rates 2, 10 and 5 percent, click
        /// rates 1, 1 and 0.5, and a guide amount of 2.
        /// </summary>
        private static readonly string[] Layers = { "IsSale=True", "IsClick=True", "IsGuide=True", "SLayerNum=3", "SLayer_1=2", "SLayer_2=10", "SLayer_3=5", "CLayerNum=3", "CLayer_1=1", "CLayer_2=1", "CLayer_3=0.5", "GuideMoney=2" };
        private readonly Site site;

        public PromotionTests(Site site)
        {
            this.site = site;
        }

        private string Count(string name)
        {
            return site.Get("counts").Single(line => line.StartsWith(name + "=")).Split('=')[1];
        }

        [Fact]
        public void ClickIsWrittenForAPromoterOnly()
        {
            // The count is read first, because other tests may already have added clicks.
            int clicks = int.Parse(Count("clicks"));
            Assert.Equal("True", site.Get("click&userid=9&code=z9&traffic=2")[0]);
            Assert.Equal("False", site.Get("click&userid=0&code=z0&traffic=2")[0]);
            Assert.Equal((clicks + 1).ToString(), Count("clicks"));
        }

        [Fact]
        public void ConfigGetReadsEverySettingOfTheFile()
        {
            XElement file = XElement.Load("/tmp/evretix/site/manage/Shop/profile/promotionConfig.xml");
            Assert.Equal(file.Elements().Select(e => e.Name + "=" + e.Value), site.Get("config"));
        }

        [Fact]
        public void ConfigUpdateSavesAndGetReadsBack()
        {
            Assert.Equal("True", site.Post("IsCPM=True", "CookieDeadline=7", "SaleMethod2=m2", "CLayer_10=0.25"));
            string[] config = site.Get("config");
            Assert.Contains("IsCPM=True", config);
            Assert.Contains("CookieDeadline=7", config);
            Assert.Contains("SaleMethod2=m2", config);
            Assert.Contains("CLayer_10=0.25", config);
        }

        [Fact]
        public void CountsClicksAndOrdersWithAPromoter()
        {
            // 10 is the clicks 1+2+3+4 of members 1 to 4 in the data, and member 9's clicks are
            // added because ClickIsWrittenForAPromoterOnly may have run first.
            Assert.Equal((10 + int.Parse(site.Get("clicks&userid=9")[1])).ToString(), Count("clicks"));
            // Of the four settled orders, only those of members 2 to 4, who have a referrer, are
            // expected here.
            Assert.Equal("3", Count("settled"));
            Assert.Equal("1", Count("unsettled"));
        }

        [Fact]
        public void MemberPagesFollowEachOther()
        {
            string[] first = site.Get("members&size=2&page=1"), second = site.Get("members&size=2&page=2");
            // 6 is the number of members (1 to 4, 5 and 9), and Skip(2) passes over that total and
            // one more line.
            Assert.Equal("6", first[0]);
            Assert.Equal(new[] { "anna\t1\t2024-01-01\t\t0", "ben\t2\t2024-01-02\tanna\t1" }, first.Skip(2));
            Assert.Equal(new[] { "cem\t3\t2024-01-03\tben\t2", "dora\t4\t2024-01-04\tcem\t3" }, second.Skip(2));
        }

        [Fact]
        public void UserListNamesReferrerAndRealName()
        {
            string[] users = site.Get("users");
            Assert.Equal(7, users.Length);
            Assert.Contains("1\t2\t1\tben\tanna\tBen Bal", users);
        }

        [Fact]
        public void LookUpsOfAMember()
        {
            // Only member 2 is returned, not members 3 and 4 further down the tree.
            Assert.Equal(new[] { "userid", "2" }, site.Get("downline&userid=1"));
            string[] orders = site.Get("orders&userid=2");
            Assert.Equal(2, orders.Length);
            Assert.Equal("100\t1", orders[1]);
            Assert.Equal("3", site.Get("clicks&userid=3")[1]);
        }

        [Fact]
        public void CommissionPaysEachLayerOnce()
        {
            // Posting first undoes settings left by other tests. With three layers, the totals
            // stop at member 3, so member 4's order of 400 and click of 4 add nothing.
            Assert.Equal("True", site.Post(Layers));
            // each layer once: sale 50 x 2% + 100 x 10% + 200 x 5%, click 1 x 1 + 2 x 1 + 3 x 0.5, guide 1 x 2
            Assert.Equal("21,4.5,2", site.Get("commission&userid=1")[0]);
        }

        [Fact]
        public void CommissionPartIsZeroWhenItsSwitchIsOff()
        {
            // Layers already holds IsSale=True, and the appended key replaces it, so only that
            // part is switched off.
            site.Post(Layers.Append("IsSale=False").ToArray());
            Assert.Equal("0,4.5,2", site.Get("commission&userid=1")[0]);
            site.Post(Layers.Append("IsClick=False").ToArray());
            Assert.Equal("21,0,2", site.Get("commission&userid=1")[0]);
            site.Post(Layers.Append("IsGuide=False").ToArray());
            Assert.Equal("21,4.5,0", site.Get("commission&userid=1")[0]);
        }

        [Fact]
        public void CommissionOfAUserIdThatIsNoNumberIsZero()
        {
            site.Post(Layers);
            Assert.Equal("0,0,0", site.Get("commission&userid=abc")[0]);
        }
    }
}
