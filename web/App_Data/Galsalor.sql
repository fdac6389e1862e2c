-- Galsalor.sql : schema and seed rows of the 25175选课系统 database.
-- SQL Server DDL for every table and column the code-behind under src/ reads or writes,
-- plus the fixed rows the code reads (BS_CreateNewID, BS_Config, BS_WeekDay, BS_Sex,
-- BS_SignType, BS_Enroll, BS_TextBook, BS_SubProperty).
-- The SQL Server stand-in (stubs/SqlServer) runs it statement by statement on an empty database.
-- IDs made by AutoTransfer.AutoNewStrID() are 16-character strings (yyyyMMdd + 8 digits).
-- The three tables whose inserts leave out ID (BS_Period, BS_Credit, BS_SubTermination)
-- declare ID as integer, which numbers new rows by itself (SQLite rowid alias).
-- No administrator, teacher or student rows, and no licence (BS_Register) rows.

-- ---------------------------------------------------------------- helpers

CREATE TABLE BS_CreateNewID (
    StrDate varchar(8) NOT NULL,
    IntDate int NOT NULL DEFAULT 0,
    CurValue varchar(20),
    PRIMARY KEY (StrDate)
);

CREATE TABLE BS_Config (
    ID int NOT NULL,
    ConfigCode varchar(10) NOT NULL,
    ConfigName nvarchar(50),
    ConfigValue nvarchar(50),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Admin (
    ID varchar(20) NOT NULL,
    UserID nvarchar(20) NOT NULL,
    UserName nvarchar(20),
    PassWord varchar(50),
    EditDate datetime,
    LoginDate datetime,
    State varchar(1),
    Limits varchar(50),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Register (
    MAC varchar(50) NOT NULL,
    MACCode varchar(50) NOT NULL,
    IPName nvarchar(100),
    AddTime datetime,
    CustName nvarchar(100),
    DomainName nvarchar(100),
    EndTime datetime,
    HID varchar(100),
    HIDCode varchar(100),
    Contacts nvarchar(50),
    QQ varchar(30),
    TelePhone varchar(30),
    Email nvarchar(100),
    PRIMARY KEY (MAC, MACCode)
);

CREATE TABLE BS_Notice (
    ID varchar(20) NOT NULL,
    NoTitle nvarchar(50),
    UserID nvarchar(20),
    NoDate datetime,
    State varchar(1),
    NoContent nvarchar(max),
    Hits int NOT NULL DEFAULT 0,
    PRIMARY KEY (ID)
);

-- ---------------------------------------------------------------- fixed option tables (numeric IDs)

CREATE TABLE BS_Sex (
    ID int NOT NULL,
    SexName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_SignType (
    ID int NOT NULL,
    SignNameCode varchar(10),
    SignName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Enroll (
    ID int NOT NULL,
    EnrollNameCode varchar(10),
    EnrollName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_TextBook (
    ID int NOT NULL,
    HaveBook nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_SubProperty (
    ID int NOT NULL,
    PropertyNameCode varchar(10),
    PropertyName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

-- One row per lesson slot (节次). Each of the seven weekday check lists of a course
-- (CBLWeekDay1..7 = Monday..Sunday) lists these rows, and TeaMapSub.WeekDayValue keeps
-- the chosen DayCode values as seven segments. DayCode must not hold a comma or semicolon.
CREATE TABLE BS_WeekDay (
    DayCode varchar(10) NOT NULL,
    DayName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (DayCode)
);

-- ---------------------------------------------------------------- auto-numbered lists (insert without ID)

CREATE TABLE BS_Period (
    ID integer NOT NULL,
    PeriodName nvarchar(20),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Credit (
    ID integer NOT NULL,
    CreditName nvarchar(20),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

-- DateStart and DateEnd are 10-character date texts (the page checks the length is exactly 10).
CREATE TABLE BS_SubTermination (
    ID integer NOT NULL,
    DateStart varchar(10),
    DateEnd varchar(10),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

-- ---------------------------------------------------------------- base data (AutoNewStrID IDs)

CREATE TABLE BS_SchTime (
    ID varchar(20) NOT NULL,
    SchTimeName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Subject (
    ID varchar(20) NOT NULL,
    SubName nvarchar(20),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_SubType (
    ID varchar(20) NOT NULL,
    SubName nvarchar(20),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_SubName (
    ID varchar(20) NOT NULL,
    SubName nvarchar(20),
    State varchar(1),
    Comment nvarchar(200),
    SubjectID varchar(20),
    SubTypeID varchar(20),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_SchArea (
    ID varchar(20) NOT NULL,
    SchAreaName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_SchPlace (
    ID varchar(20) NOT NULL,
    SchPlaceName nvarchar(20),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Rank (
    ID varchar(20) NOT NULL,
    RankName nvarchar(20),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Grade (
    ID varchar(20) NOT NULL,
    GradeName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Class (
    ID varchar(20) NOT NULL,
    ClassName nvarchar(20),
    State varchar(1),
    GradeID varchar(20),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Group (
    ID varchar(20) NOT NULL,
    GroupName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE BS_Limit (
    ID varchar(20) NOT NULL,
    LimitName nvarchar(20),
    State varchar(1),
    PRIMARY KEY (ID)
);

-- ---------------------------------------------------------------- people

CREATE TABLE Teacher (
    ID varchar(20) NOT NULL,
    UserID nvarchar(20) NOT NULL,
    TeaName nvarchar(20),
    Password varchar(50),
    IDCard varchar(30),
    GraduateSchool nvarchar(30),
    Education nvarchar(30),
    Position nvarchar(30),
    Intro nvarchar(300),
    Comment nvarchar(200),
    State varchar(1),
    PRIMARY KEY (ID)
);

CREATE TABLE Student (
    ID varchar(20) NOT NULL,
    UserID nvarchar(20) NOT NULL,
    StuName nvarchar(20),
    StuSex int NOT NULL DEFAULT 2,
    Password varchar(50),
    StuAge int DEFAULT 0,
    SchAreaID varchar(20),
    GroupID varchar(20),
    ClassID varchar(20),
    IDCard varchar(30),
    StuExamNo varchar(30),
    StuEmail nvarchar(100),
    StuHobby nvarchar(100),
    StuFinishSchool nvarchar(50),
    StuFinishDate datetime DEFAULT '2000-01-01',
    Comment nvarchar(200),
    State varchar(1),
    StuNumber varchar(20),
    StuExamNumber varchar(20),
    PRIMARY KEY (ID)
);

-- Head teacher (班主任) of a class.
CREATE TABLE BS_Teacher (
    ID varchar(20) NOT NULL,
    TeacherID varchar(20),
    ClassID varchar(20),
    State varchar(1),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

-- Students barred from one course, or from all courses when SubNameID is 0.
CREATE TABLE BS_UnSignStu (
    ID varchar(20) NOT NULL,
    StudentID varchar(20),
    SubNameID varchar(20),
    Comment nvarchar(200),
    PRIMARY KEY (ID)
);

-- ---------------------------------------------------------------- courses and applications

-- A course offered by a teacher in a term. State Y approved, N waiting, E refused, D deleted.
-- GradeValue and LimitValue hold id lists ending in a comma, WeekDayValue seven segments.
CREATE TABLE TeaMapSub (
    ID varchar(20) NOT NULL,
    SubNameID varchar(20),
    TeacherID varchar(20),
    TeaUserNameID varchar(20),
    SchTimeID varchar(20),
    SchPlaceID varchar(20),
    Period int,
    StuApplyDateS datetime,
    StuApplyDateE datetime,
    StuQuantity int NOT NULL DEFAULT 0,
    ApplyQuantity int NOT NULL DEFAULT 0,
    SubPropertyID int,
    GroupID varchar(20),
    SchAreaID varchar(20),
    SignType int NOT NULL DEFAULT 0,
    WeekDayValue varchar(500),
    Enroll int,
    TextBookID int,
    EndType varchar(1),
    GradeValue varchar(1000),
    Sex int NOT NULL DEFAULT 2,
    LimitValue varchar(1000),
    ExamDate datetime,
    Comment nvarchar(200),
    EditDate datetime,
    State varchar(1),
    SubTitle nvarchar(50),
    PRIMARY KEY (ID)
);

-- A student application for a TeaMapSub course, with its score (number or BS_Rank name).
CREATE TABLE StuMapSub (
    ID varchar(20) NOT NULL,
    StudentID varchar(20),
    TeaMapSubID varchar(20),
    RegTime datetime,
    EditDate datetime,
    State varchar(1),
    ScoreValue nvarchar(20),
    PRIMARY KEY (ID)
);

-- ================================================================ seed rows

-- AutoNewStrID reads StrDate and IntDate. A StrDate other than today makes the first call
-- start the day at 1 and write today into StrDate, so the first ID is yyyyMMdd00000001.
INSERT INTO BS_CreateNewID (StrDate, IntDate, CurValue) VALUES ('19000101', 0, '1900010100000000');

-- Settings. The BS_Config page accepts only these codes, each with its own rule:
-- A010 A020 A030 A031 A040 numbers up to 99, A050 B010 B020 B030 B040 Y or N,
-- C010 1 to 4, C011 5 to 50, C012 up to 20 characters.
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (1, 'A010', N'学生每学期最多申请课程数', '5', N'同一学期内学生最多可申请的课程数(0~99)');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (2, 'A020', N'学生选课数值设定A020', '0', N'预留设定(0~99),程序暂未使用');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (3, 'A030', N'学生选课数值设定A030', '0', N'预留设定(0~99),程序暂未使用');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (4, 'A031', N'学生选课数值设定A031', '0', N'预留设定(0~99),程序暂未使用');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (5, 'A040', N'申请后允许取消的天数', '7', N'学生申请课程后多少天内允许取消申请(0~99)');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (6, 'A050', N'学生申请课程自动核准', 'N', N'Y:学生申请即核准 N:需老师审核');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (7, 'B010', N'老师开课需管理员审核', 'Y', N'Y:老师开课后需管理员审核通过才生效 N:添加后即生效');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (8, 'B020', N'老师开课开关设定B020', 'N', N'预留设定(Y/N),程序暂未使用');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (9, 'B030', N'老师开课开关设定B030', 'N', N'预留设定(Y/N),程序暂未使用');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (10, 'B040', N'允许老师修改已核准的申请', 'N', N'Y:老师可更改已核准的学生申请状态 N:不允许');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (11, 'C010', N'系统显示设定C010', '1', N'预留设定(1~4),程序暂未使用');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (12, 'C011', N'每页显示资料笔数', '10', N'列表每页显示的资料笔数(5~50)');
INSERT INTO BS_Config (ID, ConfigCode, ConfigName, ConfigValue, Comment) VALUES (13, 'C012', N'网站名称', N'25175选课系统', N'网站显示的名称(不超过20字)');

-- Lesson slots offered in each weekday list.
INSERT INTO BS_WeekDay (DayCode, DayName, State) VALUES ('1', N'第1节', 'Y');
INSERT INTO BS_WeekDay (DayCode, DayName, State) VALUES ('2', N'第2节', 'Y');
INSERT INTO BS_WeekDay (DayCode, DayName, State) VALUES ('3', N'第3节', 'Y');
INSERT INTO BS_WeekDay (DayCode, DayName, State) VALUES ('4', N'第4节', 'Y');
INSERT INTO BS_WeekDay (DayCode, DayName, State) VALUES ('5', N'第5节', 'Y');
INSERT INTO BS_WeekDay (DayCode, DayName, State) VALUES ('6', N'第6节', 'Y');
INSERT INTO BS_WeekDay (DayCode, DayName, State) VALUES ('7', N'第7节', 'Y');

-- Same codes as AutoTransfer.TranSex, TranSignType and TranEnroll.
INSERT INTO BS_Sex (ID, SexName, State) VALUES (0, N'女', 'Y');
INSERT INTO BS_Sex (ID, SexName, State) VALUES (1, N'男', 'Y');
INSERT INTO BS_Sex (ID, SexName, State) VALUES (2, N'保密/不限', 'Y');

INSERT INTO BS_SignType (ID, SignNameCode, SignName, State) VALUES (0, '0', N'网上报名', 'Y');
INSERT INTO BS_SignType (ID, SignNameCode, SignName, State) VALUES (1, '1', N'线下报名', 'Y');
INSERT INTO BS_SignType (ID, SignNameCode, SignName, State) VALUES (2, '2', N'不限', 'Y');

INSERT INTO BS_Enroll (ID, EnrollNameCode, EnrollName, State) VALUES (0, '0', N'按时间', 'Y');
INSERT INTO BS_Enroll (ID, EnrollNameCode, EnrollName, State) VALUES (1, '1', N'老师甄选', 'Y');

INSERT INTO BS_TextBook (ID, HaveBook, State) VALUES (1, N'需要预定教材', 'Y');
INSERT INTO BS_TextBook (ID, HaveBook, State) VALUES (2, N'不需要预定教材', 'Y');

-- A1100 marks required courses (StudentScoreExcel lists students missing one).
INSERT INTO BS_SubProperty (ID, PropertyNameCode, PropertyName, State) VALUES (1, 'A1100', N'必修', 'Y');
INSERT INTO BS_SubProperty (ID, PropertyNameCode, PropertyName, State) VALUES (2, 'A1200', N'选修', 'Y');
