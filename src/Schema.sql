-- The tables and views that the reports read, with just the columns they read. A view stands as
-- a table of its columns. Types that both Jet and SQLite take; dates are stored as
-- 'yyyy-MM-dd HH:mm:ss'.

-- Policies, members and groups
CREATE TABLE UXPolicy (PoliKey LONG, PoliNumb VARCHAR(255), InsuID LONG, ProdID LONG, MembID LONG, SaleChanID LONG, AgenID LONG,
    BranShorName VARCHAR(255), PoliStatCode LONG, CommDate DATETIME, Term LONG, PremTerm LONG, PremMont VARCHAR(255),
    PaymMode VARCHAR(255), SumAssu DOUBLE, PremEndDate DATETIME);
CREATE TABLE vwPolicyDetails (PoliKey LONG, PoliNumb VARCHAR(255), InsuID LONG, InsuShorName VARCHAR(255), ProdID LONG,
    ProdShorName VARCHAR(255), MembID LONG, MembName VARCHAR(255), MembInde VARCHAR(255), MembBirtDate DATETIME, GrouID LONG,
    GrouCode VARCHAR(255), GrouName VARCHAR(255), SaleChanID LONG, AgenID LONG, BranShorName VARCHAR(255), PoliStatCode LONG,
    Term LONG, PremTerm LONG, PaymMode VARCHAR(255), ExtrPrem DOUBLE, InstPrem DOUBLE, BasiPrem DOUBLE, SumAssu DOUBLE,
    FUPDate DATETIME, OwnAgen VARCHAR(255), TaxOnPrem DOUBLE, MembFullName VARCHAR(255), MembAddr1 VARCHAR(255),
    MembAddr2 VARCHAR(255), MembAddr3 VARCHAR(255), MembAddr4 VARCHAR(255), MembCity VARCHAR(255), MembPinCode VARCHAR(255),
    MembDefaLandLine VARCHAR(255), MembDefaMobi VARCHAR(255), MembBusiEmai VARCHAR(255), MembSalutation VARCHAR(255),
    Nominee VARCHAR(255), NomiType VARCHAR(255), NomiRelaCode VARCHAR(255), CommDate DATETIME, CompDate DATETIME);
CREATE TABLE vwPolicyDetailsComprehensive (PoliKey LONG, PoliNumb VARCHAR(255), InsuID LONG, InsuShorName VARCHAR(255),
    ProdID LONG, ProdShorName VARCHAR(255), ProdTypeCode VARCHAR(255), UnitLink BIT, MembID LONG, MembName VARCHAR(255),
    MembInde VARCHAR(255), MembBirtDate DATETIME, GrouID LONG, GrouCode VARCHAR(255), GrouName VARCHAR(255), SaleChanID LONG,
    AgenID LONG, BranShorName VARCHAR(255), PoliStatCode LONG, StatusDesc VARCHAR(255), HeadFullName VARCHAR(255),
    HeadAddr1 VARCHAR(255), HeadAddr2 VARCHAR(255), HeadAddr3 VARCHAR(255), HeadAddr4 VARCHAR(255), HeadCity VARCHAR(255),
    HeadPinCode VARCHAR(255), HeadPersEmai VARCHAR(255), HeadBusiEmai VARCHAR(255), HeadDefaMobi VARCHAR(255),
    HeadDefaLandLine VARCHAR(255), CommDate DATETIME, Term LONG, PremTerm LONG, PremMont VARCHAR(255), PaymMode VARCHAR(255),
    InstPrem DOUBLE, SumAssu DOUBLE, MatuDate DATETIME, PremEndDate DATETIME, Nominee VARCHAR(255), TaxBene VARCHAR(255),
    FUPDate DATETIME, TotalPremPaid DOUBLE, VestBonu DOUBLE, SurrValu DOUBLE, RiskCove DOUBLE, LoanAvai DOUBLE, PurcPric DOUBLE,
    AnnuStarDate DATETIME, MiniAnnuEndDate DATETIME, AnnuMode VARCHAR(255), AnnuAmou DOUBLE, AnnuRemarks VARCHAR(255),
    CommAmou DOUBLE, RemiDate DATETIME);
CREATE TABLE UCGrouMast (GrouID LONG, GrouCode VARCHAR(255), GrouName VARCHAR(255), HeadMembID LONG);
CREATE TABLE UCGrouDeta (MembID LONG, GrouID LONG, ShorName VARCHAR(255), OffiAddrID LONG, ResiAddrID LONG);
CREATE TABLE vwBaseGroupAddressTelephone (GrouID LONG, GrouCode VARCHAR(255), GrouName VARCHAR(255), ShorName VARCHAR(255),
    Addr1 VARCHAR(255), Addr2 VARCHAR(255), Addr3 VARCHAR(255), Addr4 VARCHAR(255), City VARCHAR(255), PinCode VARCHAR(255),
    PersEmai VARCHAR(255), BusiEmai VARCHAR(255), DefaLandLine VARCHAR(255), DefaMobi VARCHAR(255));
CREATE TABLE UCAddrTeleMapp (AddrID LONG, TeleID LONG);
CREATE TABLE UCTeleMast (TeleID LONG, TeleNo VARCHAR(255), TeleType VARCHAR(255), Extension VARCHAR(255), IsDefault BIT);
CREATE TABLE vwRelations (RelaId LONG, Relation VARCHAR(255));

-- Policy details
CREATE TABLE UXPoliPremSche (PoliKey LONG, DueDate DATETIME, PaymMode VARCHAR(255), InstPrem DOUBLE);
CREATE TABLE UXPoliCashFlow (PoliKey LONG, CashFlowDate DATETIME, CashFlowAmou DOUBLE, CashFlowType VARCHAR(255),
    CashFlowDesc VARCHAR(255));
CREATE TABLE UXPoliRideInfo (PoliKey LONG, RideID LONG, RideCommDate DATETIME, RideSum DOUBLE, RidePrem DOUBLE, RideTerm LONG,
    RidePremTerm LONG, RideExpiDate DATETIME);
CREATE TABLE UXPoliAddiInfo (PoliAddiInfoID LONG, PoliKey LONG, RowID LONG, ColuName VARCHAR(255), ColuValu VARCHAR(255));
CREATE TABLE UXPoliAnnuInfo (PoliKey LONG, AnnuStarDate DATETIME, AnnuAmou DOUBLE, CommAmou DOUBLE, AnnuMode VARCHAR(255),
    MiniAnnuEndDate DATETIME, Remarks VARCHAR(255));
CREATE TABLE UXPremDepo (PoliKey LONG, DueFrom DATETIME, DateOfPaym DATETIME, NumbOfPrem LONG, Premium DOUBLE, LateFees DOUBLE,
    TotaAmou DOUBLE, ModeofPaym LONG, CheqNumb VARCHAR(255), TranNumb VARCHAR(255));

-- Masters
CREATE TABLE UXInsuMast (InsuID LONG, InsuName VARCHAR(255), InsuShorName VARCHAR(255));
CREATE TABLE UXInsuBranMast (BranName VARCHAR(255), BranFullName VARCHAR(255), Address1 VARCHAR(255), Address2 VARCHAR(255),
    Address3 VARCHAR(255), Address4 VARCHAR(255), City VARCHAR(255), TeleNums VARCHAR(255), EmailID VARCHAR(255));
CREATE TABLE UCSaleChanMast (SaleChanID LONG, BranID LONG, ChanShorName VARCHAR(255));
CREATE TABLE UCBranMast (BranID LONG, BranName VARCHAR(255));
CREATE TABLE UXAgenMast (AgenID LONG, AgenShorName VARCHAR(255));
CREATE TABLE UXRideMast (RideID LONG, RideName VARCHAR(255), RideShorName VARCHAR(255));
CREATE TABLE vwInsuProdPopUp (ProdID LONG, InsuID LONG, InsuShorName VARCHAR(255), ProdShorName VARCHAR(255));
CREATE TABLE SXCombMast (CombID LONG, CombDesc VARCHAR(255));
CREATE TABLE SXCombDeta (CombID LONG, ListFielText VARCHAR(255), BounColuText VARCHAR(255), Sequence LONG);
CREATE TABLE vwSXCombData (CombDesc VARCHAR(255), CombID VARCHAR(255), Description VARCHAR(255));

-- Unit-linked funds
CREATE TABLE UXFundMast (FundID LONG, InsuID LONG, FundName VARCHAR(255), FundShorName VARCHAR(255), VMProFundID LONG);
CREATE TABLE UXNAVHist (FundID LONG, NavDate DATETIME, NAV DOUBLE);
CREATE TABLE UXUlipTran (TranID LONG, PoliKey LONG, TranDate DATETIME, TranTypeId LONG, Remarks VARCHAR(255));
CREATE TABLE UXUlipTranDeta (TranID LONG, FundID LONG, NAV DOUBLE, Units DOUBLE, CBUnits DOUBLE);
CREATE TABLE vwUlipTranDetails (TranID LONG, PoliKey LONG, FundID LONG, FundShorName VARCHAR(255), TranDate DATETIME, NAV DOUBLE,
    CBUnits DOUBLE);

-- VMPro (LIC) policies
CREATE TABLE Policies (PolicyNo VARCHAR(255), MembID LONG, FamilyCode VARCHAR(255), AgencyCd VARCHAR(255), Status VARCHAR(255),
    ComDate DATETIME, Premium DOUBLE, Payment VARCHAR(255), PremMonths VARCHAR(255), PremEndDate DATETIME, FUPDate DATETIME);
CREATE TABLE vwLicPolicyDetails (PoliNumb VARCHAR(255), InsuID LONG, InsuShorName VARCHAR(255), ProdShorName VARCHAR(255),
    MembID LONG, MembName VARCHAR(255), GrouID LONG, GrouCode VARCHAR(255), GrouName VARCHAR(255), HeadName VARCHAR(255),
    BranShorName VARCHAR(255), HeadAddr1 VARCHAR(255), HeadAddr2 VARCHAR(255), HeadAddr3 VARCHAR(255), HeadAddr4 VARCHAR(255),
    HeadCity VARCHAR(255), HeadPinCode VARCHAR(255), HeadPersEmai VARCHAR(255), HeadBusiEmai VARCHAR(255),
    HeadDefaLandLine VARCHAR(255), HeadDefaMobi VARCHAR(255), AgencyCd VARCHAR(255), Status VARCHAR(255), CommDate DATETIME,
    SumAssu DOUBLE, Premium DOUBLE, Term LONG, PremTerm LONG, PaymMode VARCHAR(255), PremMont VARCHAR(255), FUPDate DATETIME,
    PremEndDate DATETIME);
CREATE TABLE ULUlipStat (PolicyNo VARCHAR(255));
CREATE TABLE ULUlipTran (PolicyNo VARCHAR(255), FundID LONG, TranDate DATETIME);
CREATE TABLE vwLicUlipFundWiseUnits (PoliKey VARCHAR(255), FundID LONG, TranDate DATETIME, NAV DOUBLE, Units DOUBLE);

-- Products
CREATE TABLE UXProdMast (ProdID LONG, InsuID LONG, ProdName VARCHAR(255), ProdCode VARCHAR(255), ProdShorName VARCHAR(255),
    ProdGrouName VARCHAR(255), ProdTypeCode VARCHAR(255), JoinLifeAvai BIT, UnitLink BIT, TermPTSame BIT, InForce BIT,
    EffeDate DATETIME, PlanDesc VARCHAR(255), MiniSum DOUBLE, MaxiSum DOUBLE, MiniTerm LONG, MaxiTerm LONG, MiniAge LONG,
    MaxiAge LONG, PremCeasAge LONG, MiniMatuAge LONG, MaxiMatuAge LONG, ModeAllo VARCHAR(255), ALB BIT);
CREATE TABLE UXProdFeat (ProdID LONG, Surrender VARCHAR(255), PartWith VARCHAR(255), Loan VARCHAR(255), MatuBene VARCHAR(255),
    BonusGA VARCHAR(255), DeatBene VARCHAR(255), TaxBene VARCHAR(255), LapsRule VARCHAR(255), GracPeri VARCHAR(255),
    Exclusion VARCHAR(255), Others VARCHAR(255));
CREATE TABLE UXProdBrocMast (ProdID LONG, BrocName VARCHAR(255));
CREATE TABLE SXProdGrouMast (ProdGrouID LONG, ProdGrouName VARCHAR(255));
CREATE TABLE UXProdGrouNameMapp (ProdGrouID LONG, ProdID LONG);
CREATE TABLE UXProdFundMapp (ProdID LONG, FundID LONG);
CREATE TABLE UXFundManaChar (ProdID LONG, FundID LONG, CharStarDate DATETIME, CharEndDate DATETIME, DebtMaxExpo DOUBLE,
    DebtMinExpo DOUBLE, EquiMaxExpo DOUBLE, EquiMinExpo DOUBLE, MoneMarkMaxExpo DOUBLE, MoneMarkMinExpo DOUBLE, Charges DOUBLE,
    Unit VARCHAR(255));
CREATE TABLE UXProdPremLimi (ProdID LONG, Mode VARCHAR(255), MiniPrem DOUBLE, MaxiPrem DOUBLE);
CREATE TABLE UXProdAddiInfo (AddiInfoID LONG, ProdID LONG, ColuName VARCHAR(255), DataType VARCHAR(255), MaxValu LONG);
CREATE TABLE UXProdRideMapp (ProdID LONG, RideID LONG);
CREATE TABLE UXPremAllocChar (ProdID LONG, CharStarDate DATETIME, CharEndDate DATETIME, PremFrom DOUBLE, PremTo DOUBLE,
    TermFrom LONG, TermTo LONG, PPTFrom LONG, PPTTo LONG, PoliYearFrom LONG, PoliYearTo LONG, Mode VARCHAR(255),
    PaymMode VARCHAR(255), AlloChar DOUBLE, Unit VARCHAR(255));
CREATE TABLE UXPoliAdmiChar (ProdID LONG, CharStarDate DATETIME, CharEndDate DATETIME, Mode VARCHAR(255), PaymMode VARCHAR(255),
    SumFrom DOUBLE, SumTo DOUBLE, PremFrom DOUBLE, PremTo DOUBLE, InitCharFromMont LONG, InitCharToMont LONG, InitChar DOUBLE,
    InitCharUnit VARCHAR(255), IncrMode VARCHAR(255), IncrRate DOUBLE, IncrUnit VARCHAR(255), NotExceTo DOUBLE);
CREATE TABLE UXMortChar (ProdID LONG, CharStarDate DATETIME, CharEndDate DATETIME, Age LONG, PaymMode VARCHAR(255),
    MaleChar DOUBLE, FemaChar DOUBLE, SumAtRisk DOUBLE, Unit VARCHAR(255), Remark VARCHAR(255));
CREATE TABLE SXProdCashFlowMast (CashFlowRuleId LONG, CashFlowRuleName VARCHAR(255), ProdID LONG);
CREATE TABLE UXProdCashFlowMast (CashFlowRuleId LONG, ProdID LONG, CashFlowKey LONG, CashFlowDesc VARCHAR(255),
    CashFlowType VARCHAR(255), CashFlowFreq LONG, FromTerm LONG, ToTerm LONG, AmouReceFromYear LONG, AmouReceFromYearOf LONG,
    Intervals LONG, AmouReceUptoYear LONG, AmouReceUptoYearOf LONG, AmtExpePer DOUBLE, AmtExpePerOf LONG, IsComp BIT,
    Source VARCHAR(255));
CREATE TABLE UXProdCashFlowUser (CashFlowRuleId LONG, ProdID LONG, CashFlowKey LONG, CashFlowDesc VARCHAR(255),
    CashFlowType VARCHAR(255), CashFlowFreq LONG, FromTerm LONG, ToTerm LONG, AmouReceFromYear LONG, AmouReceFromYearOf LONG,
    Intervals LONG, AmouReceUptoYear LONG, AmouReceUptoYearOf LONG, AmtExpePer DOUBLE, AmtExpePerOf LONG, IsComp BIT,
    Source VARCHAR(255));
