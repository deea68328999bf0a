/*
 * Generic access to one table through a context owned by each DAO instance. Each subclass's
 * getData fetches one row by its full primary key, with values passed in the key order declared in
 * AccountContext. Rows that are added, removed or fetched through a DAO are tracked by its own
 * context. Changes reach the database only when Save is called on that same instance. Dispose
 * releases the context, so a DAO should be used for one unit of work and then disposed.
 */
using System;
using DBModel;

namespace ShareTable.DAO
{
    /// <summary>單一資料表的存取：新增、刪除，Save 寫入新增、刪除及 getData 取得後修改的資料</summary>
    public class BaseDAO<T> : IDisposable where T : class
    {
        /// <summary>
        /// Rows fetched here are tracked only by this context, so saving through another DAO
        /// instance does not write their changes.
        /// </summary>
        protected readonly AccountContext db = new AccountContext();

        public void Add(T item) => db.Add(item);
        public void Del(T item) => db.Remove(item);
        /// <summary>
        /// Writes every pending change in this context, including edits to rows fetched through
        /// getData, in one SaveChanges call.
        /// </summary>
        public void Save() => db.SaveChanges();
        public void Dispose() => db.Dispose();

        /// <summary>依主鍵取得，無資料時為 null</summary>
        protected T Find(params object[] keys) => db.Set<T>().Find(keys);
    }

    public class actPayDAO : BaseDAO<actPay>
    {
        /// <summary>
        /// Takes acmNo before acmYear, the same order as the actPay key.
        /// </summary>
        public actPay getData(int acmNo, short acmYear, short acpPayNo, short acpPayYear) => Find(acmNo, acmYear, acpPayNo, acpPayYear);
    }

    public class actPayVisaDAO : BaseDAO<actPayVisa>
    {
        public actPayVisa getData(int acmNo, short acmNo1, short acmNo2, short acmYear, short acpPayNo, short acpPayYear, short acvNo, short acvNo1, short acvNo2, short acvSubNo)
            => Find(acmNo, acmNo1, acmNo2, acmYear, acpPayNo, acpPayYear, acvNo, acvNo1, acvNo2, acvSubNo);
    }

    public class actPay1DAO : BaseDAO<actPay1>
    {
        public actPay1 getData(int acmNo, short acmYear, short acpPayNo, short acpPayNo1, short acpPayYear) => Find(acmNo, acmYear, acpPayNo, acpPayNo1, acpPayYear);
    }

    public class actPayVisa1DAO : BaseDAO<actPayVisa1>
    {
        public actPayVisa1 getData(int acmNo, short acmNo1, short acmNo2, short acmYear, short acpPayNo, short acpPayNo1, short acpPayYear, short acvNo, short acvNo1, short acvNo2, short acvSubNo, short acvSubNo1)
            => Find(acmNo, acmNo1, acmNo2, acmYear, acpPayNo, acpPayNo1, acpPayYear, acvNo, acvNo1, acvNo2, acvSubNo, acvSubNo1);
    }

    public class tsbPayDAO : BaseDAO<tsbPay>
    {
        /// <summary>
        /// Takes int values for every key part, unlike the short parts of the actPay family.
        /// </summary>
        public tsbPay getData(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPayYear, int tsbPayNo) => Find(tsbYear, tsbApplyNo, tsbDecideNo, tsbPayYear, tsbPayNo);
    }

    public class tsbPayDtlDAO : BaseDAO<tsbPayDtl>
    {
        public tsbPayDtl getData(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPayYear, int tsbPayNo)
            => Find(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPayYear, tsbPayNo);
    }

    public class tsbDecideDtlDAO : BaseDAO<tsbDecideDtl>
    {
        public tsbDecideDtl getData(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq) => Find(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq);
    }

    public class sysMenuBaseDAO : BaseDAO<sysMenuBase>
    {
        /// <summary>取得選單模式中 name 的值，如 acmKidNumOption</summary>
        public string getMenuMode(string menuId, string name)
        {
            // A null menuId skips the lookup and yields null.
            var menu = menuId == null ? null : Find(menuId);
            // Splits "key=value" pairs on ';'. For example, MenuMode "a=1; acmKidNumOption = K"
            // with name acmKidNumOption gives "K". Pairs without exactly one '=' are skipped, the
            // first match wins, and a missing menu or name gives null.
            foreach (var pair in (menu?.MenuMode ?? "").Split(';'))
            {
                var kv = pair.Split('=');
                if (kv.Length == 2 && kv[0].Trim() == name) return kv[1].Trim();
            }
            return null;
        }
    }
}
