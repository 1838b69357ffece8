-- Report scheme bill: tables, input styles, server operations and user rights.
-- Tables are created only where missing, so saved schemes stay; the system rows are written anew.
CREATE TABLE IF NOT EXISTS PM_ReportScheme (
    ReportSchemeCode varchar(20) PRIMARY KEY,
    ReportSchemeName varchar(60),
    FixRows int NOT NULL
);
CREATE TABLE IF NOT EXISTS PM_ReportSchemeDetail (
    ReportSchemeCode varchar(20) NOT NULL REFERENCES PM_ReportScheme,
    RowNo int NOT NULL,
    HeaderText1 varchar(60),
    HeaderText2 varchar(60),
    HeaderText3 varchar(60),
    PRIMARY KEY (ReportSchemeCode, RowNo)
);
-- Input styles of a bill: header inputs (IsGrid false) and grid columns, in SortNo order.
CREATE TABLE IF NOT EXISTS SYS_InputTextStyle (
    StylesCode varchar(40) NOT NULL,
    SortNo int NOT NULL,
    ControlName varchar(40) NOT NULL,
    Caption varchar(40) NOT NULL,
    IsGrid boolean NOT NULL,
    Required boolean NOT NULL,
    DefaultValue varchar(60) NOT NULL DEFAULT '',
    PRIMARY KEY (StylesCode, SortNo)
);
-- Server operations: each step runs once per row of the bill's ParamTable, with its columns as
-- parameters; a step with a ResultTable fills that table of the answer.
CREATE TABLE IF NOT EXISTS SYS_ServerOperation (
    ObjectCode varchar(40) NOT NULL,
    StepNo int NOT NULL,
    ParamTable varchar(40) NOT NULL,
    ResultTable varchar(40),
    SqlText text NOT NULL,
    PRIMARY KEY (ObjectCode, StepNo)
);
CREATE TABLE IF NOT EXISTS SYS_UserRight (
    UserCode varchar(40) NOT NULL,
    OperatorCode varchar(40) NOT NULL,
    PRIMARY KEY (UserCode, OperatorCode)
);

BEGIN;
DELETE FROM SYS_InputTextStyle WHERE StylesCode = 'PM_ReportSchemeBill';
INSERT INTO SYS_InputTextStyle VALUES
    ('PM_ReportSchemeBill', 1, 'ReportSchemeCode', '方案编码', false, true, ''),
    ('PM_ReportSchemeBill', 2, 'ReportSchemeName', '方案名称', false, false, ''),
    ('PM_ReportSchemeBill', 3, 'FixRows', '控制行数', false, true, '1'),
    ('PM_ReportSchemeBill', 4, 'HeaderText1', '列标题1', true, true, ''),
    ('PM_ReportSchemeBill', 5, 'HeaderText2', '列标题2', true, false, ''),
    ('PM_ReportSchemeBill', 6, 'HeaderText3', '列标题3', true, false, '');

DELETE FROM SYS_ServerOperation WHERE ObjectCode LIKE 'PM_ReportScheme_%';
INSERT INTO SYS_ServerOperation VALUES
    ('PM_ReportScheme_QueryOne', 1, 'Head', 'Head', 'SELECT ReportSchemeCode, ReportSchemeName, FixRows FROM PM_ReportScheme WHERE ReportSchemeCode = @ReportSchemeCode'),
    ('PM_ReportScheme_QueryOne', 2, 'Head', 'Detail', 'SELECT ReportSchemeCode, RowNo, HeaderText1, HeaderText2, HeaderText3 FROM PM_ReportSchemeDetail WHERE ReportSchemeCode = @ReportSchemeCode ORDER BY RowNo'),
    ('PM_ReportScheme_Insert', 1, 'Head', NULL, 'INSERT INTO PM_ReportScheme VALUES (@ReportSchemeCode, @ReportSchemeName, @FixRows::int)'),
    ('PM_ReportScheme_Insert', 2, 'Detail', NULL, 'INSERT INTO PM_ReportSchemeDetail VALUES (@ReportSchemeCode, @RowNo, @HeaderText1, @HeaderText2, @HeaderText3)'),
    ('PM_ReportScheme_Update', 1, 'Head', NULL, 'UPDATE PM_ReportScheme SET ReportSchemeName = @ReportSchemeName, FixRows = @FixRows::int WHERE ReportSchemeCode = @ReportSchemeCode'),
    ('PM_ReportScheme_Update', 2, 'Head', NULL, 'DELETE FROM PM_ReportSchemeDetail WHERE ReportSchemeCode = @ReportSchemeCode'),
    ('PM_ReportScheme_Update', 3, 'Detail', NULL, 'INSERT INTO PM_ReportSchemeDetail VALUES (@ReportSchemeCode, @RowNo, @HeaderText1, @HeaderText2, @HeaderText3)'),
    ('PM_ReportScheme_Delete', 1, 'Head', NULL, 'DELETE FROM PM_ReportSchemeDetail WHERE ReportSchemeCode = @ReportSchemeCode'),
    ('PM_ReportScheme_Delete', 2, 'Head', NULL, 'DELETE FROM PM_ReportScheme WHERE ReportSchemeCode = @ReportSchemeCode');

DELETE FROM SYS_UserRight WHERE UserCode = 'admin';
INSERT INTO SYS_UserRight VALUES ('admin', 'PM_ReportScheme_Edit');
COMMIT;
