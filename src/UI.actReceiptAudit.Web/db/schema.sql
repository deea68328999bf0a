-- 審定減列所用的資料表；主鍵欄位同各 DAO getData
DROP TABLE IF EXISTS "acm", "sysMenuBase", "actPay", "actPayVisa", "actPay1", "actPayVisa1", "tsbPay", "tsbPayDtl", "tsbDecideDtl";
CREATE TABLE "acm" ("acmYear" smallint, "acmNo" int, "acmKidNum" text, "acmWordNum" text, "acmMemo" text, "acmDate" timestamp,
  PRIMARY KEY ("acmYear", "acmNo"));
CREATE TABLE "sysMenuBase" ("MenuID" text PRIMARY KEY, "MenuName" text, "MenuMode" text);
CREATE TABLE "actPay" ("acmYear" smallint, "acmNo" int, "acpPayYear" smallint, "acpPayNo" smallint, "acpPayNoPrv" smallint NOT NULL,
  "acmDate" timestamp, "acpPayName" text, "acpMemo" text, "acpSubMemo" text, "acpMoney" numeric, "acpMarkDate" timestamp,
  "acpMarkUnitNo" text, "acpMarkUserNo" text, "acpCreateDTime" timestamp, "acpCreateUser" text, "acpModifyDTime" timestamp,
  "acpModifyUser" text, "acpPassFlag" text, "acpPassDate" timestamp, "acpPassDTime" timestamp, "acpPassUser" text,
  "acpProdVisaKind" text, "acpEtcPayment" text, "acpGroupNo" text, "acpEtcPayWordNum" text,
  PRIMARY KEY ("acmNo", "acmYear", "acpPayNo", "acpPayYear"));
CREATE TABLE "actPayVisa" ("acmYear" smallint, "acmNo" int, "acvNo" smallint, "acmNo1" smallint, "acvNo1" smallint,
  "acmNo2" smallint, "acvNo2" smallint, "acmNoPrv" smallint NOT NULL, "acpPayYear" smallint, "acpPayNo" smallint, "acvSubNo" smallint,
  "acpPayNoPrv" smallint, "acvPrePayFlag" text, "acvMoney" numeric, "acvAdjustMoney" numeric, "acvMemo" text,
  "acvOutlayYear" smallint, "acvOutlayCode" text, "acvBgtSourceCode" text, "acvBgtDepCode" text, "acvAccKind" text,
  "acvBizCode" text, "acvPlanCode" text, "acvFinalKind" text, "acvFinalDate" timestamp, "acvExchMakeDate" timestamp,
  "acvExchPassDate" timestamp, "FK_VisaNo" int, "FK_DetailNo" int,
  PRIMARY KEY ("acmNo", "acmNo1", "acmNo2", "acmYear", "acpPayNo", "acpPayYear", "acvNo", "acvNo1", "acvNo2", "acvSubNo"));
CREATE TABLE "actPayVisa1" (LIKE "actPayVisa", "acpPayNo1" smallint, "acpPayYear1" smallint NOT NULL, "acvSubNo1" smallint,
  PRIMARY KEY ("acmNo", "acmNo1", "acmNo2", "acmYear", "acpPayNo", "acpPayNo1", "acpPayYear", "acvNo", "acvNo1", "acvNo2", "acvSubNo", "acvSubNo1"));
CREATE TABLE "actPay1" ("acmYear" smallint, "acmNo" int, "acmNo1" smallint NOT NULL, "acpPayYear" smallint, "acpPayNo" smallint,
  "acpPayNo1" smallint, "acpPayYear1" smallint NOT NULL, "acpPayNoPrv" smallint NOT NULL, "acmDate" timestamp, "acpMemo" text,
  "acpSubMemo" text, "acpMoney" numeric, "acpPayMonth" smallint, "acpPayDay" smallint, "acpMarkDate" timestamp, "acpIsAudit" text,
  "acpPassFlag" text, "acpUnitPassFlag" text, "acpPassDate" timestamp, "acpPassDTime" timestamp, "acpPassUser" text,
  "acpCreateDTime" timestamp, "acpCreateUser" text, "acpModifyDTime" timestamp, "acpModifyUser" text,
  PRIMARY KEY ("acmNo", "acmYear", "acpPayNo", "acpPayNo1", "acpPayYear"));
CREATE TABLE "tsbPay" ("tsbYear" int, "tsbApplyNo" int, "tsbDecideNo" int, "tsbPayYear" int, "tsbPayNo" int,
  "tspPayMonth" smallint, "tspPayDay" smallint, "tsbMarkDate" timestamp, "tsbMarkUnitNo" text, "tsbMarkUserNo" text,
  "tsbMoney" numeric, "tsbMemo" text, "tsbCreateDTime" timestamp, "tsbCreateUser" text, "tsbModifyDTime" timestamp,
  "tsbModifyUser" text, "tsbPassFlag" text, "tsbPassDTime" timestamp, "tsbPassUser" text, "tsbProdVisaKind" text,
  "isEtcPayment" text, "tsbGroupNo" text, "tsbEtcPayWordNum" text, "tsbIsAudit" text,
  PRIMARY KEY ("tsbYear", "tsbApplyNo", "tsbDecideNo", "tsbPayYear", "tsbPayNo"));
CREATE TABLE "tsbDecideDtl" ("tsbYear" int, "tsbApplyNo" int, "tsbApplySeq" int, "tsbDecideNo" int, "tsbDecideSeq" int,
  "tsbPayeeNo" text, "tsbPayeeName" text,
  PRIMARY KEY ("tsbYear", "tsbApplyNo", "tsbApplySeq", "tsbDecideNo", "tsbDecideSeq"));
CREATE TABLE "tsbPayDtl" ("tsbYear" int, "tsbApplyNo" int, "tsbApplySeq" int, "tsbDecideNo" int, "tsbDecideSeq" int,
  "tsbPayYear" int, "tsbPayNo" int, "tsbPayeeNo" text, "tsbPayeeName" text, "tsbOutlayYear" smallint, "tsbOutlayCode" text,
  "tsbBgtSourceCode" text, "tsbBgtDepCode" text, "tsbAccKind" text, "tsbBizCode" text, "tsbPlanCode" text, "tsbMoney" numeric,
  "tsbEstimateMoney" numeric, "tsbFee" numeric, "tsbPreMoney" numeric, "tsbCash" numeric, "tsbMemo" text, "tsbFinalKind" text,
  "tsbFinalDate" timestamp, "tsbExchNo" text, "tsbExchMakeDate" timestamp, "tsbExchPassDate" timestamp, "tsbExchNo1" text,
  "tsbExchMakeDate1" timestamp, "tsbExchPassDate1" timestamp, "FK_VisaNo1" int, "FK_DetailNo1" int, "tsbPayNoMapping" int,
  PRIMARY KEY ("tsbYear", "tsbApplyNo", "tsbApplySeq", "tsbDecideNo", "tsbDecideSeq", "tsbPayYear", "tsbPayNo"));
