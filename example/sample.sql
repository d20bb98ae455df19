-- The sample mine's rows (after db/schema.sql): coal face CF101 of seam M3 at its newest log 3, the indicator
-- catalogue, thresholds and options, the values entered for log 3, and three earlier prewarning runs.
INSERT INTO CoalSeam VALUES ('MINE01', 'M3');
INSERT INTO MSRPUser (UserLoginID, UserName, IsAdmin) VALUES ('admin', '系统管理员', 1);

-- 采煤工作面: its roadways (LRoadWay 1, 2) as trajectories, three advance logs, the goaf polygon 1
INSERT INTO LCoalFace (CoalFaceID, CoalFaceName, MachineTunID, WindTunID, MineCode, ToCoalSeamCode, GolfFeatureOID)
    VALUES ('CF101', '101采煤工作面', 'MT101', 'WT101', 'MINE01', 'M3', 1);
INSERT INTO LCoalTunnelTrajectory VALUES ('MT101', 1, 1, 0, 2);
INSERT INTO LCoalTunnelTrajectory VALUES ('WT101', 1, 2, 0, 1);
INSERT INTO LSpCoalOperation VALUES ('CF101', 1, 100, 100);
INSERT INTO LSpCoalOperation VALUES ('CF101', 2, 50, 50);
INSERT INTO LSpCoalOperation VALUES ('CF101', 3, 50, 50);
-- 预测钻孔 31 and 32 of log 3, 40 m and 110 m along the face from the machine roadway
INSERT INTO LDoveHeadOperation VALUES (31, 40, 3);
INSERT INTO LDoveHeadOperation VALUES (32, 110, 3);
INSERT INTO TblPrewarningInfo VALUES ('CF101', 3, 1, 31);
INSERT INTO TblPrewarningInfo VALUES ('CF101', 3, 1, 32);

-- 指标编目 (dimension 0 face, 1 bore; property 0 numeric, 1 choice; process 0 none, 1 entered, 2 formula,
-- 3 predefined function, 4 outer reference; effect 0 raw data, 3 qualitative; input 1 choice)
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiDimensionType, GuiProcessType, IsDirectPrewarning)
    VALUES (1, 'S', '钻屑量', 1, 1, 1);
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiDimensionType, GuiProcessType, IsDirectPrewarning)
    VALUES (2, 'Q', '钻孔瓦斯涌出初速度', 1, 1, 1);
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, CalcExpression, CalcExpressionPararmGuis, IsDirectPrewarning)
    VALUES (3, 'SMAX', '最大钻屑量', 2, 'MAX(S)', 'MAX(S)', 1);
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, DestineFuncName, IsDirectPrewarning)
    VALUES (4, 'GASP', '瓦斯压力', 3, 'GetCurPosGasP', 1);
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, DestineFuncName, IsDirectPrewarning)
    VALUES (5, 'GASC', '瓦斯含量', 3, 'GetCurPosGasC', 1);
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, DestineFuncName) VALUES (6, 'H', '采高', 3, 'GetCurPosH');
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, OuterRefType, OuterRefFieldOrGui)
    VALUES (7, 'HM', '煤层厚度', 4, 0, 'HM');
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiPropertyType, GuiEffectType, GuiInputType) VALUES (8, 'PK', '喷孔', 1, 3, 1);
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiPropertyType, GuiEffectType, GuiInputType) VALUES (9, 'MP', '煤炮声', 1, 3, 1);
INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, DestineFuncName)
    VALUES (10, 'DNG', '位于突出危险区', 3, 'IsInOutburstDanagerArea');

-- 临界值 (every face) and options
INSERT INTO WFPQunGuiValue (GuiID, CriticalValue) VALUES (1, 6.0);
INSERT INTO WFPQunGuiValue (GuiID, CriticalValue) VALUES (2, 4.0);
INSERT INTO WFPQunGuiValue (GuiID, CriticalValue) VALUES (3, 6.0);
INSERT INTO WFPQunGuiValue (GuiID, CriticalValue) VALUES (4, 0.74);
INSERT INTO WFPQunGuiValue (GuiID, CriticalValue) VALUES (5, 8.0);
INSERT INTO WFPQulGuiOption VALUES (8, 1, 0, '无');
INSERT INTO WFPQulGuiOption VALUES (8, 2, 2, '有');
INSERT INTO WFPQulGuiOption VALUES (9, 1, 0, '无');
INSERT INTO WFPQulGuiOption VALUES (9, 2, 1, '小');
INSERT INTO WFPQulGuiOption VALUES (9, 3, 2, '大');

-- 预警登记表 1-3 of the earlier runs, 4 of this one, and the values entered for log 3
INSERT INTO enumWFPGeneralSheetInfoRO VALUES (1, 1);
INSERT INTO enumWFPGeneralSheetInfoRO VALUES (2, 1);
INSERT INTO enumWFPGeneralSheetInfoRO VALUES (3, 1);
INSERT INTO enumWFPGeneralSheetInfoRO VALUES (4, 0);
INSERT INTO TblBoreGuiData (GeneralRID, BoreID, GuiID, OperationLogID, GuiSrcValue, UseState, GaugerName, OperatorID)
    VALUES (4, 31, 1, 3, 5.2, 0, '张工', 'zhang');
INSERT INTO TblBoreGuiData (GeneralRID, BoreID, GuiID, OperationLogID, GuiSrcValue, UseState, GaugerName, OperatorID)
    VALUES (4, 31, 2, 3, 3.1, 0, '张工', 'zhang');
INSERT INTO TblBoreGuiData (GeneralRID, BoreID, GuiID, OperationLogID, GuiSrcValue, UseState, GaugerName, OperatorID)
    VALUES (4, 32, 1, 3, 5.8, 0, '张工', 'zhang');
INSERT INTO TblBoreGuiData (GeneralRID, BoreID, GuiID, OperationLogID, GuiSrcValue, UseState, GaugerName, OperatorID)
    VALUES (4, 32, 2, 3, 3.6, 0, '张工', 'zhang');
INSERT INTO TblWFPGuiData (GeneralRID, FaceID, GuiID, OperationLogID, GuiSrcValue, UseState, GaugerName, OperatorID)
    VALUES (4, 'CF101', 8, 3, 1, 0, '张工', 'zhang');
INSERT INTO TblWFPGuiData (GeneralRID, FaceID, GuiID, OperationLogID, GuiSrcValue, UseState, GaugerName, OperatorID)
    VALUES (4, 'CF101', 9, 3, 2, 0, '张工', 'zhang');

-- 前三次预警 (advance-based, automatic) with their values of SMAX and GASP
INSERT INTO enumWFPPreMasterRO VALUES (1, 1, 'CF101', 1, 0);
INSERT INTO enumWFPPreMasterRO VALUES (2, 2, 'CF101', 1, 0);
INSERT INTO enumWFPPreMasterRO VALUES (3, 3, 'CF101', 1, 0);
INSERT INTO enumWFPPreDetTableRO VALUES (1, 3, 5.5);
INSERT INTO enumWFPPreDetTableRO VALUES (2, 3, 5.6);
INSERT INTO enumWFPPreDetTableRO VALUES (3, 3, 5.7);
INSERT INTO enumWFPPreDetTableRO VALUES (1, 4, 0.55);
INSERT INTO enumWFPPreDetTableRO VALUES (2, 4, 0.58);
INSERT INTO enumWFPPreDetTableRO VALUES (3, 4, 0.60);
