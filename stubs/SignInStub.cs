// 登入的替代品：登入不屬本模組，此 HttpModule 只在 Session 尚無登入資料時，
// 以 Web.config 的 StubUserName、StubUnitNo 填入使用者、單位，作業年度為今年(民國年)。
using System;
using System.Configuration;
using System.Web;

namespace stubs
{
    public class SignInStub : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.PostAcquireRequestState += (s, e) =>
            {
                var session = app.Context.Session;
                if (session == null || session["default_UserName"] != null) return;
                session["default_UserName"] = ConfigurationManager.AppSettings["StubUserName"];
                session["default_UnitNo"] = ConfigurationManager.AppSettings["StubUnitNo"];
                session["default_Year"] = DateTime.Today.Year - 1911;
            };
        }

        public void Dispose() { }
    }
}
