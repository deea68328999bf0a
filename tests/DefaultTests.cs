/*
 * Tests the list page Default.aspx against the seed data. Each test opens the page under a menu,
 * then presses search, paging, clear or export buttons through Browser. The tests check the
 * rendered rows, the hidden counters and the row action links.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace tests
{
    public class DefaultTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from freshly loaded seed
        /// data.
        /// </summary>
        public DefaultTests() => Db.Reset();

        static Browser Open(string menu) => new Browser().Get("Default.aspx?MenuID=" + menu);

        [Fact]
        public void FirstLoad_ListsOnlyTheMenusKind_FirstPage()
        {
            // Under M01, only the first five 府財字 rows are shown. hdfItemsCount still counts all
            // seven matches, so 006 is missing from the page but included in the 7.
            var a = Open("M01");
            Assert.Contains("府財字第001號", a.Html);
            Assert.Contains("府財字第005號", a.Html);
            Assert.DoesNotContain("府財字第006號", a.Html);
            Assert.DoesNotContain("府社字", a.Html);
            Assert.Equal("7", a.Value("hdfItemsCount"));
            // M02 selects a different set of rows, so none of the M01 rows appear under it.
            var b = Open("M02");
            Assert.Contains("府社字第011號", b.Html);
            Assert.DoesNotContain("府財字", b.Html);
        }

        [Fact]
        public void Search_FiltersByWordNumAndMemo_NoMatchGivesEmptyGrid()
        {
            // The Browser is updated in place. Each later Post therefore starts from the previous
            // result, with its search boxes still filled.
            var page = Open("M01").Post("btnSearch", "txtacmWordNum", "003");
            Assert.Contains("府財字第003號", page.Html);
            Assert.DoesNotContain("府財字第001號", page.Html);
            Assert.Equal("1", page.Value("hdfItemsCount"));
            // The word number is blanked here, because otherwise the scraped "003" from the last
            // search would still narrow the results.
            page.Post("btnSearch", "txtacmWordNum", "", "txtacmMemo", "郵資");
            Assert.Contains("府財字第006號", page.Html);
            Assert.Equal("1", page.Value("hdfItemsCount"));
            // txtacmWordNum is already blank from the previous page, so only the memo filter
            // applies.
            page.Post("btnSearch", "txtacmMemo", "不存在的事由");
            Assert.Contains("查無資料", page.Html);
            Assert.Equal("0", page.Value("hdfItemsCount"));
        }

        [Fact]
        public void Paging_SecondPageShowsTheRowsAfterTheFirst()
        {
            // hdfPageIndex is zero-based, so index 1 with a page size of 5 shows rows 6 and 7.
            // hdfSelectedIndex is sent back as posted.
            var page = Open("M01").Post("btnPage", "hdfPageIndex", "1", "hdfSelectedIndex", "2");
            Assert.Contains("府財字第006號", page.Html);
            Assert.Contains("府財字第007號", page.Html);
            Assert.DoesNotContain("府財字第005號", page.Html);
            Assert.Equal("5", page.Value("hdfPageSize"));
            Assert.Equal("2", page.Value("hdfSelectedIndex"));
            Assert.Contains("upCallBack();", page.Html);
        }

        [Fact]
        public void Clear_EmptiesTheSearchFields()
        {
            var page = Open("M01").Post("btnSearch", "txtacmWordNum", "003", "txtacmMemo", "會議");
            page.Post("btnSearchClear");
            Assert.Equal("", page.Value("txtacmWordNum"));
            Assert.Equal("", page.Value("txtacmMemo"));
        }

        [Fact]
        public void Export_AllRowsOfTheSearchAsCsvWithTheGridsTitles()
        {
            // Export ignores paging. It gives a header plus all seven matches, which is eight
            // lines once the BOM and line ends are trimmed.
            var page = Open("M01").Post("btnExport");
            Assert.Equal("text/csv", page.Response.Content.Headers.ContentType.MediaType);
            var lines = page.Html.Trim('\uFEFF', '\r', '\n').Split('\n');
            Assert.Equal("年度,動支編號,字號,事由,實支編號,審定減列金額", lines[0].Trim());
            Assert.Equal(8, lines.Length);
            Assert.Contains("\"115\",\"7\",\"府財字第007號\",\"車輛油料\",\"0\",\"\"", page.Html);
            // The search fields posted with the export also filter it. "費" matches two rows, which
            // gives three lines.
            page = Open("M01").Post("btnExport", "txtacmMemo", "費");
            Assert.Equal(3, page.Html.Trim('\uFEFF', '\r', '\n').Split('\n').Length);
        }

        [Fact]
        public void RowActions_AddOnEveryRow_ModifyDeleteViewOnAudits_DialogScript()
        {
            var html = Open("M01").Html;
            // Each row's action span carries its key in data-k. The first page has five such
            // spans.
            var rows = Regex.Matches(html, "data-k='([^']*)'>(.*?)</span>", RegexOptions.Singleline).Cast<Match>().ToList();
            Assert.Equal(5, rows.Count);
            Assert.All(rows, r => Assert.Contains("openDlg(this, 'ADD')", r.Value));
            // Only the row that already has an audit offers VIEWx, MODIFY and DELETE. Its key is
            // in the same order as the Keys JSON fields of ModifyTests: acmYear, acmNo, acmNoPrv,
            // acpPayYear, acpPayNoPrv.
            var audit = Assert.Single(rows, r => r.Value.Contains("'VIEWx'"));
            Assert.Equal("115,1,0,115,2", audit.Groups[1].Value);
            Assert.Contains("'MODIFY'", audit.Value);
            Assert.Contains("'DELETE'", audit.Value);
            Assert.Contains("'Modify.aspx?FormStatus=' + status + '&Keys='", html);
            Assert.Contains("function closeDlgAndRefresh(msg, btn)", html);
        }
    }
}
