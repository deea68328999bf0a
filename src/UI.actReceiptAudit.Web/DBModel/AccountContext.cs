/*
 * An Entity Framework Core context for the PostgreSQL accounting database. It exposes the tables
 * that the DAOs read and write and declares a composite primary key for each one. Every instance
 * reads the AccountDB connection string from configuration when it is configured. Each DAO creates
 * its own instance, so tracked changes stay within that DAO.
 */
using System.Configuration;
using Microsoft.EntityFrameworkCore;

namespace DBModel
{
    public class AccountContext : DbContext
    {
        public DbSet<acm> acm { get; set; }
        public DbSet<sysMenuBase> sysMenuBase { get; set; }
        public DbSet<actPay> actPay { get; set; }
        public DbSet<actPayVisa> actPayVisa { get; set; }
        public DbSet<actPay1> actPay1 { get; set; }
        public DbSet<actPayVisa1> actPayVisa1 { get; set; }
        public DbSet<tsbPay> tsbPay { get; set; }
        public DbSet<tsbPayDtl> tsbPayDtl { get; set; }
        public DbSet<tsbDecideDtl> tsbDecideDtl { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            // Throws NullReferenceException if the config file has no AccountDB entry.
            options.UseNpgsql(ConfigurationManager.ConnectionStrings["AccountDB"].ConnectionString);
        }

        /// <summary>主鍵欄位順序即各 DAO getData 的參數順序</summary>
        protected override void OnModelCreating(ModelBuilder mb)
        {
            // Lists acmYear before acmNo, so db.acm.Find(acmYear, acmNo) in actReceiptAuditDAO
            // matches this order.
            mb.Entity<acm>().HasKey(x => new { x.acmYear, x.acmNo });
            mb.Entity<sysMenuBase>().HasKey(x => x.MenuID);
            // Puts acmNo before acmYear, the reverse of acm's key. Callers of Find must follow
            // this order and not acm's.
            mb.Entity<actPay>().HasKey(x => new { x.acmNo, x.acmYear, x.acpPayNo, x.acpPayYear });
            mb.Entity<actPayVisa>().HasKey(x => new { x.acmNo, x.acmNo1, x.acmNo2, x.acmYear, x.acpPayNo, x.acpPayYear, x.acvNo, x.acvNo1, x.acvNo2, x.acvSubNo });
            mb.Entity<actPay1>().HasKey(x => new { x.acmNo, x.acmYear, x.acpPayNo, x.acpPayNo1, x.acpPayYear });
            // actPayVisa1 derives from actPayVisa. Clearing its base type maps it as a separate
            // entity with its own key, instead of a derived type that shares actPayVisa's table.
            // It can then carry the extra key parts acpPayNo1 and acvSubNo1.
            mb.Entity<actPayVisa1>().HasBaseType((string)null)
                .HasKey(x => new { x.acmNo, x.acmNo1, x.acmNo2, x.acmYear, x.acpPayNo, x.acpPayNo1, x.acpPayYear, x.acvNo, x.acvNo1, x.acvNo2, x.acvSubNo, x.acvSubNo1 });
            mb.Entity<tsbPay>().HasKey(x => new { x.tsbYear, x.tsbApplyNo, x.tsbDecideNo, x.tsbPayYear, x.tsbPayNo });
            mb.Entity<tsbPayDtl>().HasKey(x => new { x.tsbYear, x.tsbApplyNo, x.tsbApplySeq, x.tsbDecideNo, x.tsbDecideSeq, x.tsbPayYear, x.tsbPayNo });
            mb.Entity<tsbDecideDtl>().HasKey(x => new { x.tsbYear, x.tsbApplyNo, x.tsbApplySeq, x.tsbDecideNo, x.tsbDecideSeq });
        }
    }
}
