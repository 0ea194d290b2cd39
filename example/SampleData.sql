-- A few rows for the example: one group of two members with two MI policies (one unit-linked),
-- one VMPro (LIC) policy, and two products of one insurer, one with a brochure. The MI premiums
-- fall due in the financial year from 1 April 2026.
INSERT INTO UXInsuMast VALUES (1, 'Sunrise Life Insurance', 'SLI');
INSERT INTO UCBranMast VALUES (1, 'Main Branch');
INSERT INTO UCSaleChanMast VALUES (1, 1, 'Direct');
INSERT INTO UXAgenMast VALUES (7, 'R. Agent');
INSERT INTO UCGrouMast VALUES (1, 'G001', 'Mehta Family', 1);
INSERT INTO UCGrouDeta VALUES (1, 1, 'Ravi Mehta', 11, 12), (2, 1, 'Asha Mehta', 21, 22);
INSERT INTO vwBaseGroupAddressTelephone VALUES (1, 'G001', 'Mehta Family', 'Ravi Mehta', '1 Park Road', '', '', '', 'Pune',
    '411001', 'ravi@example.com', '', '020-5550100', '98200-00001');
INSERT INTO UCAddrTeleMapp VALUES (11, 1), (12, 2);
INSERT INTO UCTeleMast VALUES (1, '020-5550101', 'Office', '', 1), (2, '020-5550102', 'Residence', '', 1);
INSERT INTO UXInsuBranMast VALUES ('Main Branch', 'SLI Main Branch', '2 MG Road', '', '', '', 'Pune', '020-5550200', 'branch@example.com');
INSERT INTO vwRelations VALUES (1, 'Spouse');
INSERT INTO SXCombMast VALUES (1, 'Premium Modes'), (2, 'Policy Status');
INSERT INTO SXCombDeta VALUES (1, 'Yearly', 'Y', 1), (1, 'Monthly', 'M', 2), (2, 'In force', '1', 1);
INSERT INTO vwSXCombData VALUES ('Payment Modes', '1', 'Cheque'), ('Cashflow Periods', '1', 'On completion of policy year'),
    ('Cashflow Amount', '1', '% of sum assured');

INSERT INTO UXPolicy VALUES (101, 'P-101', 1, 501, 1, 1, 7, 'Main Branch', 1, '2020-05-10 00:00:00', 20, 15, 'May', 'Y', 500000, '2035-05-10 00:00:00'),
    (102, 'P-102', 1, 502, 2, 1, 7, 'Main Branch', 1, '2022-08-01 00:00:00', 10, 10, 'Aug', 'Y', 200000, '2032-08-01 00:00:00');
INSERT INTO vwPolicyDetails (PoliKey, PoliNumb, InsuID, InsuShorName, ProdID, ProdShorName, MembID, MembName, MembFullName,
    MembBirtDate, GrouID, GrouCode, GrouName, SaleChanID, AgenID, BranShorName, PoliStatCode, Term, PremTerm, PaymMode, InstPrem,
    SumAssu, FUPDate, CommDate) VALUES
    (101, 'P-101', 1, 'SLI', 501, 'Secure Life', 1, 'Ravi Mehta', 'Ravi Mehta', '1980-06-15 00:00:00', 1, 'G001', 'Mehta Family', 1, 7,
     'Main Branch', 1, 20, 15, 'Y', 25000, 500000, '2027-05-10 00:00:00', '2020-05-10 00:00:00'),
    (102, 'P-102', 1, 'SLI', 502, 'Growth Plus', 2, 'Asha Mehta', 'Asha Mehta', '1984-02-20 00:00:00', 1, 'G001', 'Mehta Family', 1, 7,
     'Main Branch', 1, 10, 10, 'Y', 12000, 200000, '2027-08-01 00:00:00', '2022-08-01 00:00:00');
INSERT INTO vwPolicyDetailsComprehensive (PoliKey, PoliNumb, InsuID, InsuShorName, ProdID, ProdShorName, ProdTypeCode, UnitLink,
    MembID, MembName, MembBirtDate, GrouID, GrouCode, GrouName, SaleChanID, AgenID, BranShorName, PoliStatCode, StatusDesc,
    CommDate, Term, PremTerm, PaymMode, InstPrem, SumAssu, TotalPremPaid) VALUES
    (101, 'P-101', 1, 'SLI', 501, 'Secure Life', 'E', 0, 1, 'Ravi Mehta', '1980-06-15 00:00:00', 1, 'G001', 'Mehta Family', 1, 7,
     'Main Branch', 1, 'In force', '2020-05-10 00:00:00', 20, 15, 'Y', 25000, 500000, 175000),
    (102, 'P-102', 1, 'SLI', 502, 'Growth Plus', 'U', 1, 2, 'Asha Mehta', '1984-02-20 00:00:00', 1, 'G001', 'Mehta Family', 1, 7,
     'Main Branch', 1, 'In force', '2022-08-01 00:00:00', 10, 10, 'Y', 12000, 200000, 60000);
INSERT INTO vwInsuProdPopUp VALUES (501, 1, 'SLI', 'Secure Life'), (502, 1, 'SLI', 'Growth Plus');
INSERT INTO UXPoliPremSche VALUES (101, '2026-05-10 00:00:00', 'Y', 25000), (102, '2026-08-01 00:00:00', 'Y', 12000);
INSERT INTO UXPoliCashFlow VALUES (101, '2030-05-10 00:00:00', 100000, 'G', 'Survival benefit');
INSERT INTO UXRideMast VALUES (1, 'Accidental Death Benefit', 'ADB');
INSERT INTO UXPoliRideInfo VALUES (101, 1, '2020-05-10 00:00:00', 500000, 500, 20, 15, '2040-05-10 00:00:00');
INSERT INTO UXPoliAddiInfo VALUES (1, 101, 1, 'Bank', 'City Bank');
INSERT INTO UXPoliAnnuInfo VALUES (101, '2035-05-10 00:00:00', 40000, 0, 'Yearly', '2045-05-10 00:00:00', 'Deferred annuity');
INSERT INTO UXPremDepo VALUES (101, '2026-05-10 00:00:00', '2026-05-08 00:00:00', 1, 25000, 0, 25000, 1, '000123', 'T-1');

INSERT INTO UXFundMast VALUES (1, 1, 'Equity Growth Fund', 'Equity', NULL), (3, 9, 'LIC Market Plus Fund', 'Market Plus', 77);
INSERT INTO UXNAVHist VALUES (1, '2026-08-01 00:00:00', 24.0), (1, '2026-12-01 00:00:00', 25.5), (3, '2026-12-01 00:00:00', 15.2);
INSERT INTO UXUlipTran VALUES (1, 102, '2026-08-01 00:00:00', 1, 'Premium allocation');
INSERT INTO UXUlipTranDeta VALUES (1, 1, 24.0, 400, 400);
INSERT INTO vwUlipTranDetails VALUES (1, 102, 1, 'Equity', '2026-08-01 00:00:00', 24.0, 400);

INSERT INTO Policies VALUES ('L-9001', 1, 'G001', 'AG1', 'I', '2019-03-28 00:00:00', 15000, 'Y', 'Mar', '2039-03-28 00:00:00',
    '2027-03-28 00:00:00');
INSERT INTO vwLicPolicyDetails VALUES ('L-9001', 0, 'LIC', 'Jeevan Plan', 1, 'Ravi Mehta', 1, 'G001', 'Mehta Family', 'Ravi Mehta',
    'Main Branch', '1 Park Road', '', '', '', 'Pune', '411001', 'ravi@example.com', '', '020-5550100', '98200-00001', 'AG1', 'I',
    '2019-03-28 00:00:00', 300000, 15000, 20, 20, 'Y', 'Mar', '2027-03-28 00:00:00', '2039-03-28 00:00:00');
INSERT INTO ULUlipStat VALUES ('L-9001');
INSERT INTO ULUlipTran VALUES ('L-9001', 77, '2026-03-28 00:00:00');
INSERT INTO vwLicUlipFundWiseUnits VALUES ('L-9001', 77, '2026-03-28 00:00:00', 15.0, 1000);

INSERT INTO UXProdMast VALUES (501, 1, 'Secure Life Plan', 'SL01', 'Secure Life', 'Endowment', 'E', 0, 0, 1, 1, '2015-01-01 00:00:00',
    'A traditional endowment plan', 100000, 5000000, 10, 30, 18, 60, 60, 28, 75, 'Yearly', 1),
    (502, 1, 'Growth Plus Plan', 'GP01', 'Growth Plus', 'ULIP', 'U', 0, 1, 1, 1, '2018-01-01 00:00:00', 'A unit-linked plan',
    50000, 2000000, 5, 20, 18, 55, 60, 23, 75, 'Yearly', 1);
INSERT INTO UXProdFeat VALUES (501, 'After 3 years', 'No', 'Yes', 'Sum assured with bonus', 'Yes', 'Sum assured', '80C', '2 years',
    '30 days', 'Suicide in year 1', '');
INSERT INTO UXProdBrocMast VALUES (502, 'growth-plus.txt');
INSERT INTO SXProdGrouMast VALUES (1, 'Savings');
INSERT INTO UXProdGrouNameMapp VALUES (1, 501), (1, 502);
INSERT INTO UXProdFundMapp VALUES (502, 1);
INSERT INTO UXFundManaChar VALUES (502, 1, '2026-01-01 00:00:00', '2099-12-31 00:00:00', 40, 0, 100, 60, 10, 0, 1.35, '%');
INSERT INTO UXProdPremLimi VALUES (501, 'Y', 5000, 1000000), (502, 'M', 1000, 100000);
INSERT INTO UXProdAddiInfo VALUES (1, 501, 'Bank', 'Text', 50);
INSERT INTO UXProdRideMapp VALUES (501, 1);
INSERT INTO UXPremAllocChar VALUES (502, '2026-01-01 00:00:00', '2099-12-31 00:00:00', 0, 100000, 5, 20, 5, 20, 1, 1, 'Y', 'Y', 5, '%');
INSERT INTO UXPoliAdmiChar VALUES (502, '2026-01-01 00:00:00', '2099-12-31 00:00:00', 'M', 'Y', 0, 2000000, 0, 100000, 1, 12, 60,
    'Rs', 'Y', 3, '%', 1000);
INSERT INTO UXMortChar VALUES (502, '2026-01-01 00:00:00', '2099-12-31 00:00:00', 35, 'Y', 1.2, 1.0, 1000, 'per 1000', 'A');
INSERT INTO SXProdCashFlowMast VALUES (1, 'Survival benefit', 501);
INSERT INTO UXProdCashFlowMast VALUES (1, 501, 1, 'Survival benefit', 'G', 1, 20, 20, 5, 1, 5, 20, 1, 10, 1, 0, 'Default');
