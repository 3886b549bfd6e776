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
