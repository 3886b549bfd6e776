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
create table customs_bill_fee_d(fee_mid bigint, feee decimal(18,2))
create table customs_bill_Fin_m(fin_m_memo varchar(30), Bill_no varchar(30), Bill_type nvarchar(10), Total_Price decimal(18,2), Currency varchar(10), Create_date datetime)
GO
-- 由报关单生成财务单头
create procedure Customs_CreateBillFin @Bill_mid bigint as
insert into customs_bill_Fin_m(fin_m_memo,Bill_no,Bill_type,Total_Price,Currency,Create_date)
select Bill_mid,Bill_no,Bill_type,Total_Price,Currency,getdate() from customs_bill_m where Bill_mid=@Bill_mid
GO
-- 应收应付费用 (FeeLogic): 单头 Financial_mid 与 Fee_mid 同值; 明细 Fee_mid 为所属单头, Fee_did 为明细ID
create table BBT_FeePayment(Financial_mid bigint not null primary key, Fee_mid bigint, Financial_no varchar(30), Type varchar(1), Pay_type varchar(1),
 Pay_status varchar(1), Status varchar(1), Invalid varchar(1), Isunaudit varchar(1), source_type varchar(1), Customsid bigint, Customs_deta_rate decimal(18,4),
 Createby nvarchar(50), Createdate datetime, Lastmodifydate datetime, COD_Postage decimal(18,2), COD_Commission decimal(18,2), COD_Fees decimal(18,2),
 COD_Risk_Amt decimal(18,2), Toll decimal(18,2), Income decimal(18,2), Customs_Fee decimal(18,2), Entry_port nvarchar(50), Payvouche_no varchar(30),
 fee_menu varchar(10), fee_code varchar(20), Fee_rate decimal(18,2), Exchange_rate decimal(18,4), orderid int)
create table BBT_FeePayment_detail(Fee_did bigint not null primary key, Fee_mid bigint, Financial_mid bigint, fee_name nvarchar(50), fee_code varchar(20),
 Fee_type varchar(10), Currency varchar(10), Exchange_rate decimal(18,4), Fee_rate decimal(18,2), Amount decimal(18,2), Total decimal(18,2),
 Locked_Fee int, lock_flag varchar(1), Invalid varchar(1), fee_menu varchar(10), orderid int, state_flag varchar(1))
create table BBT_ForeignBill(customsid bigint not null primary key, customs_no varchar(30), declaration_no varchar(30), Ori_no varchar(30), ratify_no varchar(30),
 justice_no varchar(30), Sail_date datetime, Entry_date datetime, Broker_id bigint, Owner_id bigint, BE_Code varchar(20), Pack_no int, Weight decimal(18,3),
 cabin_class varchar(20), Packlist_flag varchar(1), Decltype varchar(10), TaxType varchar(10), TaxType2 varchar(10), TaxType3 varchar(10), tax_rate decimal(9,4),
 tax decimal(18,2), Entry_port nvarchar(50), Entry_port2 nvarchar(50), Customs_deta_rate decimal(18,4), S_Full_Name nvarchar(100),
 Fee_mid bigint, Type varchar(1), Status varchar(1), Invalid varchar(1), Createby nvarchar(50), Createdate datetime, Lastmodifydate datetime)
create table BBT_Customer(PSTemplate_ID bigint not null primary key, S_Tax_No varchar(30), S_Full_Name nvarchar(100), Invalid varchar(1))
create table BBT_Booker(Booker_mid bigint not null primary key, id_number varchar(30), comp_id bigint, ship_name nvarchar(100))
create table BBT_Broker(Broker_mid bigint not null primary key, Company_Name nvarchar(100))
create table broker(broker_mid bigint not null primary key, company_name nvarchar(100))
create table BBT_Variable(gname varchar(50) not null primary key, gvalue nvarchar(100), Invalid varchar(1))
create table feemap(fee_code varchar(20) not null primary key, Fee_type varchar(20))
create table BBT_Dispatch_note(Dispatch_note_no varchar(30) not null primary key, vehicle_no varchar(20), main_driver_name nvarchar(50), Forward_Flag varchar(1), Forward_no varchar(30))
create table BBT_AssociatePlace(Asc_Place_mid bigint, Turn_Car_code varchar(20), Turn_Car_name nvarchar(50), turn_Driver_name nvarchar(50), Place_type varchar(1), Associaton_mid varchar(30))
-- 费用代码: 登录时读入 Var.Feetable
create table BBT_FeeCode(code varchar(20) not null, Fee_type varchar(1) not null, fee_name nvarchar(50), currency varchar(10), amount decimal(18,2), primary key(code, Fee_type))
GO
insert into BBT_Variable(gname,gvalue,Invalid) values('_cscompany',N'本公司','N')
insert into BBT_FeeCode(code,Fee_type,fee_name,currency,amount) values
('F01','Y',N'报关费','CNY',150),('F01','N',N'报关费','CNY',120),('F02','Y',N'商检费','CNY',80),('F02','N',N'商检费','CNY',60),
('C01','Y',N'关税','CNY',0),('C01','N',N'关税','CNY',0)
insert into feemap(fee_code,Fee_type) values('C01','Custom')
GO
-- 人事 (OparateEmp*)
create schema RoutineAid
GO
create table RoutineAid.SYCUserInfo(TableId bigint not null primary key, UserId bigint, UserName nvarchar(50), PassWord varchar(50), EmpNo varchar(20),
 EmpName nvarchar(50), Sex nvarchar(2), DepID bigint, PosID bigint, title nvarchar(20), Status varchar(1), LogOn nvarchar(10), Remark nvarchar(200),
 Adder nvarchar(50), RDate datetime, BirthDay datetime, ContractDateTo datetime, CostReferTo nvarchar(50))
create table RoutineAid.SYCDepart(DepID bigint not null primary key, DepName nvarchar(50))
create table RoutineAid.SYCPosition(PosID bigint not null primary key, PosName nvarchar(50))
create table RoutineAid.SYCEmpWork_M(TableId bigint not null primary key, UserId bigint, Remark nvarchar(200))
create table Customs_jb_EmpCheckTable(TableID bigint not null primary key, dr int, IfEffect varchar(1), CheckDate datetime)
create table Customs_jb_EmpMoveTable(TableID bigint not null primary key, dr int, IfEffect varchar(1), Date datetime)
create table Customs_jb_EmpPayAdjTable(TableID bigint not null primary key, dr int, IfEffect varchar(1), Date datetime)
create table Customs_jb_EmpRandp(TableID bigint not null primary key, dr int, IfEffect varchar(1), Date datetime, Result nvarchar(50))
create table Customs_jb_EmpTrainTable(TableID bigint not null primary key, dr int, IfEffect varchar(1), Date datetime)
GO
-- 出口, 借用单 (OparateExport, BorrowLogic)
create table wt_customs_export(exportid bigint not null primary key, storeid varchar(20), inputdate datetime, itemnumber decimal(18,3), csid decimal(18,0),
 notes nvarchar(200), actioncode varchar(20), developalt varchar(1), standardsign varchar(20), mode varchar(20), classcode varchar(20),
 classname1 nvarchar(50), inputer nvarchar(50), isnormal varchar(1))
create table wt_customs_exportdetail(exportdetailid bigint not null primary key, exportid bigint, storeid varchar(20), itemuqantity decimal(18,3),
 packagenumber decimal(18,3), netweight decimal(18,3), remark nvarchar(200), unit1 nvarchar(20), unit2 nvarchar(20), itemname nvarchar(100),
 itemmodel nvarchar(100), isnormal varchar(1))
create table wt_customs_borrow(borrowid bigint not null primary key, borrowno varchar(30), itemnumber bigint, quantity int, storeid varchar(20),
 inputdate datetime, inputdatetime datetime, inputer nvarchar(50), proposer nvarchar(50), checkresult int, auditing varchar(1), auditer nvarchar(50),
 auditdate datetime, auditdatetime datetime, notes nvarchar(200), state nvarchar(10), cancellationsign varchar(1), borrowstatus varchar(1))
GO
create view wv_customs_export_w as select * from wt_customs_export
GO
create view wv_customs_exportdetail_r as select * from wt_customs_exportdetail
GO
create view wv_customs_borrow as select * from wt_customs_borrow
GO
-- 返修单 (ReturnBill), 预付款转账 (TurnMoneyLogic)
create schema customs
GO
create table RoutineAid.customs_Return_M(Return_MID bigint not null primary key, TableID bigint, BillNo varchar(30), Status varchar(1), Inaudit varchar(1),
 Auditor nvarchar(50), Adder nvarchar(50), RDate datetime, MDate datetime, CustomsBill float, No float, BeginTime varchar(20), EndTime varchar(20),
 VenpackageDate varchar(20), InbondPackageNo varchar(30), Remark nvarchar(200), reservation2 nvarchar(50), sl_totalUpdate varchar(1))
create table RoutineAid.customs_Return_D(Return_GID bigint not null primary key, Return_MID bigint, TableID bigint, opd_gNo bigint, Status varchar(1),
 No float, Upper_Bound float, Qty float, Unit nvarchar(20), reservation1 nvarchar(50), Remark nvarchar(200))
create table customs.co_Goods(g_Gnum bigint not null primary key, g_name nvarchar(100), g_cusno varchar(30), g_qty float)
create table turnmoney(id bigint not null primary key, turnDoc varchar(30), objectstate varchar(1), Extra varchar(1), Auditing varchar(1), Creator nvarchar(50),
 createdate datetime, modifydate datetime, SendNum float, DecBalance float, YunFei varchar(20), ShuanXianfY varchar(20), TarifF varchar(20), Vat varchar(20),
 surtaX varchar(20), Consultfee varchar(20), Clearfee varchar(20))
GO
create view VIEW_PROUCEDUREHEAD as select d.TableID, g.g_name from RoutineAid.customs_Return_D d join customs.co_Goods g on d.opd_gNo=g.g_Gnum
GO
create view VIEW_BorrowDetail as select borrowid as BorrowID, auditing as Status from wt_customs_borrow
GO
