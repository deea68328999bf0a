-- 範例資料：選單 M01 為 A 類、M02 為 B 類；115/1 與 115/12 已有審定減列
TRUNCATE "acm", "sysMenuBase", "actPay", "actPayVisa", "actPay1", "actPayVisa1", "tsbPay", "tsbPayDtl", "tsbDecideDtl";
INSERT INTO "sysMenuBase" VALUES ('M01', '審定減列(A類)', 'acmKidNumOption=A'), ('M02', '審定減列(B類)', 'acmKidNumOption=B');
INSERT INTO "acm" VALUES
 (115, 1, 'A', '府財字第001號', '辦公用品採購', '2026-01-05'), (115, 2, 'A', '府財字第002號', '電腦設備維護', '2026-01-12'),
 (115, 3, 'A', '府財字第003號', '會議場地租用', '2026-02-03'), (115, 4, 'A', '府財字第004號', '講師鐘點費', '2026-02-20'),
 (115, 5, 'A', '府財字第005號', '印刷費', '2026-03-02'), (115, 6, 'A', '府財字第006號', '郵資', '2026-03-15'),
 (115, 7, 'A', '府財字第007號', '車輛油料', '2026-04-01'),
 (115, 11, 'B', '府社字第011號', '社區活動補助', '2026-01-08'), (115, 12, 'B', '府社字第012號', '老人關懷補助', '2026-02-10');
INSERT INTO "actPay" ("acmYear", "acmNo", "acpPayYear", "acpPayNo", "acpPayNoPrv", "acmDate", "acpPayName", "acpMemo", "acpSubMemo", "acpMoney", "acpMarkDate")
 SELECT "acmYear", "acmNo", 115, 1, 1, "acmDate", '廠商', "acmMemo", "acmMemo", 0, "acmDate" + interval '7 days' FROM "acm";
INSERT INTO "actPayVisa" ("acmYear", "acmNo", "acvNo", "acmNo1", "acvNo1", "acmNo2", "acvNo2", "acmNoPrv", "acpPayYear", "acpPayNo", "acvSubNo", "acvPrePayFlag", "acvMoney", "acvMemo") VALUES
 (115, 1, 1, 0, 0, 0, 0, 0, 115, 1, 1, '0', 1000, '文具'), (115, 1, 2, 0, 0, 0, 0, 0, 115, 1, 1, '0', 500, '紙張'),
 (115, 2, 1, 0, 0, 0, 0, 0, 115, 1, 1, '0', 800, '維護費'), (115, 3, 1, 0, 0, 0, 0, 0, 115, 1, 1, '0', 800, '場地費'),
 (115, 4, 1, 0, 0, 0, 0, 0, 115, 1, 1, '0', 800, '鐘點費'), (115, 5, 1, 0, 0, 0, 0, 0, 115, 1, 1, '0', 800, '印刷費'),
 (115, 6, 1, 0, 0, 0, 0, 0, 115, 1, 1, '0', 800, '郵資'), (115, 7, 1, 0, 0, 0, 0, 0, 115, 1, 1, '0', 800, '油料'),
 (115, 11, 1, 0, 0, 1, 0, 0, 115, 1, 1, '0', 2000, '活動費'), (115, 11, 2, 0, 0, 2, 0, 0, 115, 1, 1, '1', 600, '預付場地費'),
 (115, 12, 1, 0, 0, 1, 0, 0, 115, 1, 1, '0', 1500, '關懷費'), (115, 12, 2, 0, 0, 2, 0, 0, 115, 1, 1, '1', 400, '預付餐費');
UPDATE "actPay" p SET "acpMoney" = (SELECT sum("acvMoney") FROM "actPayVisa" v WHERE v."acmYear" = p."acmYear" AND v."acmNo" = p."acmNo");
INSERT INTO "tsbDecideDtl" VALUES (115, 11, 1, 1, 1, 'P001', '里辦公處'), (115, 11, 2, 1, 2, 'P002', '活動中心'),
 (115, 12, 1, 1, 1, 'P003', '關懷協會'), (115, 12, 2, 1, 2, 'P004', '餐飲業者');
-- 既有審定減列：115/1 減 100；115/12 減 200 並轉銷預付 50
INSERT INTO "actPay" ("acmYear", "acmNo", "acpPayYear", "acpPayNo", "acpPayNoPrv", "acmDate", "acpPayName", "acpMemo", "acpSubMemo", "acpMoney", "acpMarkDate") VALUES
 (115, 1, 115, 2, 2, '2026-01-05', '廠商', '審定減列', '文具減列', -100, '2026-06-30'),
 (115, 12, 115, 2, 2, '2026-02-10', '關懷協會', '審定減列', '關懷費減列', -200, '2026-06-30');
INSERT INTO "actPayVisa" ("acmYear", "acmNo", "acvNo", "acmNo1", "acvNo1", "acmNo2", "acvNo2", "acmNoPrv", "acpPayYear", "acpPayNo", "acvSubNo", "acpPayNoPrv", "acvMoney", "acvAdjustMoney", "acvMemo") VALUES
 (115, 1, 1, 0, 0, 0, 0, 0, 115, 2, 1, 2, -100, 100, '文具'), (115, 12, 1, 0, 0, 1, 0, 0, 115, 2, 1, 2, -200, 200, '關懷費');
INSERT INTO "actPay1" ("acmYear", "acmNo", "acmNo1", "acpPayYear", "acpPayNo", "acpPayNo1", "acpPayYear1", "acpPayNoPrv", "acpMoney", "acpIsAudit")
 VALUES (115, 12, 0, 115, 1, 2, 115, 2, -50, '1');
INSERT INTO "actPayVisa1" ("acmYear", "acmNo", "acvNo", "acmNo1", "acvNo1", "acmNo2", "acvNo2", "acmNoPrv", "acpPayYear", "acpPayNo", "acvSubNo", "acpPayNo1", "acpPayYear1", "acvSubNo1", "acvPrePayFlag", "acvMoney", "acvAdjustMoney", "acvMemo")
 VALUES (115, 12, 2, 0, 0, 2, 0, 0, 115, 1, 1, 2, 115, 1, '0', -50, 50, '預付餐費');
INSERT INTO "tsbPay" ("tsbYear", "tsbApplyNo", "tsbDecideNo", "tsbPayYear", "tsbPayNo", "tsbMoney", "tsbIsAudit") VALUES (115, 12, 1, 115, 2, -250, '1');
INSERT INTO "tsbPayDtl" ("tsbYear", "tsbApplyNo", "tsbApplySeq", "tsbDecideNo", "tsbDecideSeq", "tsbPayYear", "tsbPayNo", "tsbPayeeName", "tsbMoney", "tsbFee", "tsbPreMoney", "tsbCash") VALUES
 (115, 12, 1, 1, 1, 115, 2, '關懷協會', -200, -200, 0, -200), (115, 12, 2, 1, 2, 115, 2, '餐飲業者', -50, -50, -50, 0);
