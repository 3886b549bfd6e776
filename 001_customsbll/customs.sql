-- 数据库脚本 (SQL Server), 批次之间用 GO 分隔
-- 计数表: CallService.GetTableId 与 GetBillNo
create table sys_tableid(table_name varchar(100) not null primary key, last_id bigint not null)
create table sys_billno(bill_type nvarchar(50) not null primary key, prefix nvarchar(20) not null, last_no bigint not null)
GO
insert into sys_billno(bill_type,prefix,last_no) values
(N'报关单_出口','EX',0),(N'报关单_进口','IM',0),('CS','CS',0),('OP','OP',0),
('SYS_SR_BILL_NO','SR',0),('SYS_PF_BILL_NO','PF',0),('SYS_SRF_BILL_NO','SRF',0),('SYS_PFF_BILL_NO','PFF',0),
('CustomsBorrow','JY',0),('DM','DM',0),('YJFC','YJFC',0)
GO
-- 客服记录, 客户, 通知, 聊天 (CsLogic)
create table cs(id bigint not null primary key, csNum varchar(30), Type varchar(10), objectstate varchar(1), Extra varchar(1), createdate datetime)
create table clients(id bigint not null primary key, clientNo varchar(30), objectstate varchar(1), extra varchar(1))
create table hrsetup(setupmemo varchar(50) not null primary key, setupQty nvarchar(2000))
create table trend(id bigint not null primary key, oId varchar(30), Title nvarchar(100), Memo nvarchar(2000), Memo2 nvarchar(50), createdate datetime)
create table users(Username nvarchar(50) not null primary key, memo3 nvarchar(50))
GO
insert into hrsetup(setupmemo,setupQty) values('Notice','')
GO
-- 报关单 (BillLogic)
create table customs_bill_m(Bill_mid bigint not null primary key, Bill_type nvarchar(10), Bill_no varchar(30), status varchar(1),
 Context_id bigint, Importer bigint, Exporter nvarchar(100), Customs_id nvarchar(50), Currency varchar(10), Exchange_rate varchar(20),
 Customs_package varchar(50), ExType varchar(20), Traffic_Mode varchar(20), BC_Mode varchar(20), Weight decimal(18,3), NetWeight decimal(18,3),
 Total_Price decimal(18,2), Quantity decimal(18,3), Create_date datetime, Bill_date datetime, lastup_date datetime, lastup_user nvarchar(50),
 Payment_date datetime, Checking_date varchar(10), Finance_date datetime, Invoice_date datetime, emailFlag int, Bill_Auditing varchar(1))
create table customs_bill_d(Bill_did bigint not null primary key, Bill_mid bigint, Context_id bigint, DT_id bigint, Quantity decimal(18,3),
 Weight decimal(18,3), NetWeight decimal(18,3), Total_Price decimal(18,2), Measure_Unit nvarchar(20), Measure_Unit_Two nvarchar(20),
 Customs_id nvarchar(50), RowNumber varchar(10), BCodeItemno varchar(20), FileNameNo varchar(50), Commodity_Name nvarchar(100),
 Origin_Dest_country nvarchar(50), Currency varchar(10), status varchar(1))
create table customs_context(context_id bigint not null primary key, context_name nvarchar(100))
create table customs_member(Contacterid nvarchar(50) not null primary key, RealName nvarchar(50))
create table customs_customer(Customer_mid bigint not null primary key, Customer_name nvarchar(100))
-- 商品: AddDetail 从这里取行
create table customs_DT(DT_id bigint not null primary key, Hgc_id bigint, Context_id bigint, PromotionLetter nvarchar(50),
 MeasureUnit nvarchar(20), MeasureUnitTwo nvarchar(20), BCodeItemno varchar(20), RowNumber varchar(10), Currency varchar(10),
 Quantity decimal(18,3), Commodity_Name nvarchar(100), Origin_Dest_country nvarchar(50), KgWeight decimal(18,3), NetWeight decimal(18,3),
 Total_Price decimal(18,2), Specification nvarchar(100), Remark nvarchar(200))
create table customs_Product(Hgc_id bigint not null primary key, Product_no varchar(20), Product_name nvarchar(100), BCodeno varchar(20),
 Taxation varchar(20), VATAdditional varchar(20), Adjustment varchar(20), Import varchar(20), Exempt varchar(20), Duty_rate decimal(9,4), GST_rate decimal(9,4))
create table customs_special(DT_id bigint not null primary key, Special_TariffNo varchar(20), SpecialOffer varchar(20))
create table customs_bill_fee(fee_mid bigint not null primary key)
create table customs_bill_fee_d(fee_mid bigint, feee int)
create table customs_bill_Fin_m(fin_m_memo varchar(30), Bill_no varchar(30), Bill_type nvarchar(10), Total_Price decimal(18,2), Currency varchar(10), Create_date datetime)
GO
-- 由报关单生成财务单头
create procedure Customs_CreateBillFin @Bill_mid bigint as
insert into customs_bill_Fin_m(fin_m_memo,Bill_no,Bill_type,Total_Price,Currency,Create_date)
select Bill_mid,Bill_no,Bill_type,Total_Price,Currency,getdate() from customs_bill_m where Bill_mid=@Bill_mid
GO
