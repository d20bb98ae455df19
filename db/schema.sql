-- 工作面预警数据库: every table the library reads and writes, for the SQL Server replacement of stubs/.
-- The names of the first group are ZipClassName.GetLayerFullName's.

-- 指标数据: 工作面、钻孔、钻孔深度
CREATE TABLE TblWFPGuiData (FaceDataID INTEGER PRIMARY KEY, GeneralRID INT, FaceID NVARCHAR(50), GuiID INT, OperationLogID INT,
    GuiDate DATETIME, GuiSrcValue FLOAT, GuiDestValue FLOAT, UseState INT, GaugerName NVARCHAR(50), OperatorID NVARCHAR(50),
    RcdTime DATETIME, Remark NVARCHAR(200));
CREATE TABLE TblBoreGuiData (BoreDataID INTEGER PRIMARY KEY, GeneralRID INT, BoreID INT, GuiID INT, OperationLogID INT,
    GuiDate DATETIME, GuiSrcValue FLOAT, GuiDestValue FLOAT, UseState INT, GaugerName NVARCHAR(50), OperatorID NVARCHAR(50),
    RcdTime DATETIME, Remark NVARCHAR(200));
CREATE TABLE TblBoreDepthGuiData (DepthDataID INTEGER PRIMARY KEY, GeneralRID INT, BoreID INT, Depth INT, GuiID INT,
    OperationLogID INT, GuiDate DATETIME, GuiSrcValue FLOAT, GuiDestValue FLOAT, UseState INT, GaugerName NVARCHAR(50),
    OperatorID NVARCHAR(50), RcdTime DATETIME, Remark NVARCHAR(200));
-- 预警钻孔: the bores of a face, log and step type (BoreUseType)
CREATE TABLE TblPrewarningInfo (FaceID NVARCHAR(50), OperationLogID INT, BoreUseType INT, BoreID INT);

-- 预警登记表, 预警结果主表及明细
CREATE TABLE enumWFPGeneralSheetInfoRO (RID INTEGER PRIMARY KEY, IsPrewarning INT DEFAULT 0);
CREATE TABLE enumWFPPreMasterRO (PreMasterID INTEGER PRIMARY KEY, GeneralRID INT, FaceID NVARCHAR(50), PreStepType INT, PreUseType INT);
CREATE TABLE enumWFPPreDetTableRO (PreMasterID INT, GuiID INT, GuiDestValue FLOAT);

-- 采掘: 采煤机截割钻孔, 采煤工作面, 推进日志, 巷道轨迹(LRoadWay要素的顶点段)
CREATE TABLE LDoveHeadOperation (BoreID INT, BoreWZ1 FLOAT, OperationLogID INT);
CREATE TABLE LCoalFace (CoalFaceID NVARCHAR(50) PRIMARY KEY, CoalFaceName NVARCHAR(50), CoalDate DATETIME, CroArea FLOAT,
    FaceHeight FLOAT, FaceWidth FLOAT, CoalTeamID NVARCHAR(50), MachineTunID NVARCHAR(50), WindTunID NVARCHAR(50),
    MineCode NVARCHAR(50), ToCoalSeamCode NVARCHAR(50), GolfFeatureOID INT);
CREATE TABLE LSpCoalOperation (CoalFaceID NVARCHAR(50), CoalLogID INT, MTunLength FLOAT, WTunLength FLOAT);
CREATE TABLE LCoalTunnelTrajectory (CoalTunID NVARCHAR(50), TunNum INT, TunID INT, TunStart INT, TunEnd INT);

-- 掘进工作面(施工巷道与设计巷道的OBJECTID)及掘进日志(每次进尺)
CREATE TABLE WFPDugFace (DugFaceID NVARCHAR(50) PRIMARY KEY, ConstructTunnID INT, DesignTunnID INT);
CREATE TABLE WFPDugLog (DugLogID INT PRIMARY KEY, DugFaceID NVARCHAR(50), DugLength FLOAT);

-- 矿井煤层, 用户
CREATE TABLE CoalSeam (MineCode NVARCHAR(50), CoalSeamCode NVARCHAR(50));
CREATE TABLE MSRPUser (UserID INTEGER PRIMARY KEY, UserLoginID NVARCHAR(50), UserName NVARCHAR(50), IsAdmin INT DEFAULT 0);

-- 指标编目 (enum columns hold the numbers of the MetadataLib enums)
CREATE TABLE WFPGuiCatalog (GuiID INT PRIMARY KEY, GuiEnName NVARCHAR(50), GuiChName NVARCHAR(50),
    GuiDimensionType INT NOT NULL DEFAULT 0, GuiPropertyType INT NOT NULL DEFAULT 0, GuiProcessType INT NOT NULL DEFAULT 0,
    GuiEffectType INT NOT NULL DEFAULT 0, GuiInputType INT NOT NULL DEFAULT 0, DestineFuncName NVARCHAR(100),
    CalcExpression NVARCHAR(500), CalcExpressionPararmGuis NVARCHAR(500), OuterRefType INT NOT NULL DEFAULT 0,
    OuterRefFieldOrGui NVARCHAR(50), IsDirectPrewarning INT NOT NULL DEFAULT 0);
-- 有限选择指标的选项: 输入号 -> 得分(0 无, 1 弱, 2 中)
CREATE TABLE WFPQulGuiOption (GuiID INT, InputNum INT, Score INT, OptionName NVARCHAR(50));
-- 数值指标的临界值: FaceID NULL = every face; DependGuiID: applies while that indicator is in [DependMinValue, DependMaxValue)
CREATE TABLE WFPQunGuiValue (ValueID INTEGER PRIMARY KEY, GuiID INT, FaceID NVARCHAR(50), CriticalValue FLOAT,
    DependGuiID INT, DependMinValue FLOAT, DependMaxValue FLOAT);

-- 趋势预警规则
CREATE TABLE WFPForecastRule (RuleID INT PRIMARY KEY, RuleName NVARCHAR(100), Param1Value FLOAT NOT NULL DEFAULT 0,
    Param2Value FLOAT NOT NULL DEFAULT 0, Param3Value FLOAT NOT NULL DEFAULT 0);
INSERT INTO WFPForecastRule VALUES (1, '原始数据红色: 连续N(参数2)个循环超过临界值的比例(参数1)', 0.9, 3, 0);
INSERT INTO WFPForecastRule VALUES (2, '原始数据橙色: 连续N(参数2)个循环超过临界值的比例(参数1)且不增', 0.8, 3, 0);
INSERT INTO WFPForecastRule VALUES (3, '时间影响量红色: 连续N(参数2)个循环超过临界值的比例(参数1)', 0.9, 3, 0);
INSERT INTO WFPForecastRule VALUES (4, '时间影响量橙色: 连续N(参数2)个循环超过临界值的比例(参数1)且不增', 0.8, 3, 0);
INSERT INTO WFPForecastRule VALUES (5, '空间距离(向内)红色: 小于(参数1)米', 20, 0, 0);
INSERT INTO WFPForecastRule VALUES (6, '空间距离(向外)红色: 小于(参数1)米', 20, 0, 0);
INSERT INTO WFPForecastRule VALUES (7, '空间距离(向内)橙色: 不小于(参数1)且小于(参数2)米', 20, 50, 0);
INSERT INTO WFPForecastRule VALUES (8, '空间距离(向外)橙色: 不小于(参数1)且小于(参数2)米', 20, 50, 0);
INSERT INTO WFPForecastRule VALUES (9, '定性红色: 得分为中的指标不少于(参数1)个', 2, 0, 0);
INSERT INTO WFPForecastRule VALUES (10, '定性红色: 得分为中的指标为(参数1)个且总分不小于 指标数×(参数2)×(参数3)', 1, 2, 0.5);
INSERT INTO WFPForecastRule VALUES (11, '定性红色: 得分为中的指标为(参数1)个且总分不小于 指标数×(参数2)×(参数3)', 0, 1, 0.8);
INSERT INTO WFPForecastRule VALUES (12, '定性橙色: 得分为中的指标为(参数1)个且总分不小于 指标数×(参数2)×(参数3)', 0, 1, 0.5);

-- 传感器更新记录
CREATE TABLE SensorUpdateLog (LogID INTEGER PRIMARY KEY, Code NVARCHAR(50), Address NVARCHAR(100), Type INT, Unit NVARCHAR(20),
    Lc FLOAT, Upddz INT, Downddz INT, Updfz INT, Downdfz INT, UpAlarm INT, UpAlarmNo INT, DownAlarm INT, DownAlarmNo INT,
    T0 NVARCHAR(50), T1 NVARCHAR(50), T2 NVARCHAR(50), Ref NVARCHAR(50), Remark NVARCHAR(200), Flag INT, ToMineCode NVARCHAR(50),
    UpdateReason INT, RefSensorOID INT, RcdTime DATETIME);
