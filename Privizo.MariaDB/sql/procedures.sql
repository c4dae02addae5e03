-- Stored procedures of the master database (010 Privizo.MariaDB), loaded after schema.sql by .ci/mariadb.
-- BasicUnitPrice{,Detail,Hierarchy}Dao and MachineLoss{,Detail,Hierarchy}Dao call them (CommandType.StoredProcedure)
-- for the merge pages of 011 (MergeCRIAndERABasicUnitPrice, MergeERAMachineLoss). Each one copies the vendor rows of
-- one vendor period and district (M_CRI*, M_ERA*, filled by the Load*Dao LOAD DATA imports) into the target table of
-- one year/month/revision/category, with INSERT ... SELECT.
-- Parameters carry the names the DAOs pass. Inside a procedure an unqualified name means the parameter (MariaDB lets
-- it shadow a column of the same name), so every column below is qualified by its table alias.
-- Common to all: rows are Enabled; DisplayOrder continues after the largest one of the target (as the DAOs' Insert
-- does). Hierarchies: ElementType 1 is a category row and 2 an item row; top categories hang under ParentNode 0; a new
-- node takes the next number after the target's largest and its DisplayOrder is that number; a category's
-- CategoryCode is its vendor codes joined from the top level down, which is how its children find their parent node.
-- ERAHierarchyFlag is read as the level number ('1' top), as the vendor category files give it.
-- Basic unit prices from CRI/ERA take their codes, names and standard names from M_MatchCRIAndERABasicUnitPrices of
-- the target year/month/revision (the matching CSV, MatchCRIAndERABasicUnitPriceDao), which ties each code to CRI
-- category codes 1-4 and an ERA material code.

DELIMITER $$

-- Basic unit prices matched to a CRI price of the CRI period and district. A code matched to several CRI codes is
-- inserted once. The ERA parameters are taken as the DAO passes them; a code matched to both vendors is inserted
-- here, so they are not needed.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPricesFromCRIBasicUnitPrices(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN CRIBasicUnitPriceYear VARCHAR(10), IN CRIBasicUnitPriceMonth VARCHAR(10), IN CRIBasicUnitPriceRevision SMALLINT,
  IN CRIBasicUnitPriceDistrictCode VARCHAR(64),
  IN ERABasicUnitPriceYear VARCHAR(10), IN ERABasicUnitPriceMonth VARCHAR(10), IN ERABasicUnitPriceRevision SMALLINT,
  IN ERABasicUnitPriceDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastOrder BIGINT;
  SELECT COALESCE(MAX(MBUP.DisplayOrder), 0) INTO LastOrder FROM M_BasicUnitPrices MBUP
  WHERE MBUP.BasicUnitPriceYear = BasicUnitPriceYear AND MBUP.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND MBUP.BasicUnitPriceRevision = BasicUnitPriceRevision AND MBUP.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPrices
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    M.Code, M.Code, M.Name, NULL, NULL, M.StandardName, NULL,
    LastOrder + ROW_NUMBER() OVER (ORDER BY M.Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM (SELECT MM.BasicUnitPriceCode AS Code, MAX(MM.BasicUnitPriceName) AS Name, MAX(MM.BasicUnitPriceStandardName) AS StandardName
        FROM M_MatchCRIAndERABasicUnitPrices MM
        WHERE MM.BasicUnitPriceYear = BasicUnitPriceYear AND MM.BasicUnitPriceMonth = BasicUnitPriceMonth
          AND MM.BasicUnitPriceRevision = BasicUnitPriceRevision
          AND EXISTS (SELECT 1 FROM M_CRIBasicUnitPrices CP
                      WHERE CP.CRIBasicUnitPriceYear = CRIBasicUnitPriceYear AND CP.CRIBasicUnitPriceMonth = CRIBasicUnitPriceMonth
                        AND CP.CRIBasicUnitPriceRevision = CRIBasicUnitPriceRevision
                        AND CP.CRIBasicUnitPriceDistrictCode = CRIBasicUnitPriceDistrictCode
                        AND CP.CRICategory1Code = MM.CRICategory1Code AND CP.CRICategory2Code = MM.CRICategory2Code
                        AND CP.CRICategory3Code = MM.CRICategory3Code AND CP.CRICategory4Code = MM.CRICategory4Code)
        GROUP BY MM.BasicUnitPriceCode) M;
END$$

-- Basic unit prices matched to an ERA price of the ERA period, district and magazine, less those matched to a CRI
-- price of the CRI period and district (InsertBasicUnitPricesFromCRIBasicUnitPrices inserts those), so that a code
-- stands once when both vendors go into one category. That is the use read here for the CRI parameters.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPricesFromERABasicUnitPrices(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN CRIBasicUnitPriceYear VARCHAR(10), IN CRIBasicUnitPriceMonth VARCHAR(10), IN CRIBasicUnitPriceRevision SMALLINT,
  IN CRIBasicUnitPriceDistrictCode VARCHAR(64),
  IN ERABasicUnitPriceYear VARCHAR(10), IN ERABasicUnitPriceMonth VARCHAR(10), IN ERABasicUnitPriceRevision SMALLINT,
  IN ERABasicUnitPriceDistrictCode VARCHAR(64), IN ERAMagazineCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastOrder BIGINT;
  SELECT COALESCE(MAX(MBUP.DisplayOrder), 0) INTO LastOrder FROM M_BasicUnitPrices MBUP
  WHERE MBUP.BasicUnitPriceYear = BasicUnitPriceYear AND MBUP.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND MBUP.BasicUnitPriceRevision = BasicUnitPriceRevision AND MBUP.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPrices
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    M.Code, M.Code, M.Name, NULL, NULL, M.StandardName, NULL,
    LastOrder + ROW_NUMBER() OVER (ORDER BY M.Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM (SELECT MM.BasicUnitPriceCode AS Code, MAX(MM.BasicUnitPriceName) AS Name, MAX(MM.BasicUnitPriceStandardName) AS StandardName
        FROM M_MatchCRIAndERABasicUnitPrices MM
        WHERE MM.BasicUnitPriceYear = BasicUnitPriceYear AND MM.BasicUnitPriceMonth = BasicUnitPriceMonth
          AND MM.BasicUnitPriceRevision = BasicUnitPriceRevision
          AND EXISTS (SELECT 1 FROM M_ERABasicUnitPrices EP
                      WHERE EP.ERABasicUnitPriceYear = ERABasicUnitPriceYear AND EP.ERABasicUnitPriceMonth = ERABasicUnitPriceMonth
                        AND EP.ERABasicUnitPriceRevision = ERABasicUnitPriceRevision
                        AND EP.ERABasicUnitPriceDistrictCode = ERABasicUnitPriceDistrictCode
                        AND EP.ERAMagazineCode = ERAMagazineCode AND EP.ERAMaterialCode = MM.ERAMaterialCode)
        GROUP BY MM.BasicUnitPriceCode) M
  WHERE NOT EXISTS (SELECT 1 FROM M_MatchCRIAndERABasicUnitPrices MC
                    JOIN M_CRIBasicUnitPrices CP
                      ON CP.CRICategory1Code = MC.CRICategory1Code AND CP.CRICategory2Code = MC.CRICategory2Code
                     AND CP.CRICategory3Code = MC.CRICategory3Code AND CP.CRICategory4Code = MC.CRICategory4Code
                    WHERE MC.BasicUnitPriceYear = BasicUnitPriceYear AND MC.BasicUnitPriceMonth = BasicUnitPriceMonth
                      AND MC.BasicUnitPriceRevision = BasicUnitPriceRevision AND MC.BasicUnitPriceCode = M.Code
                      AND CP.CRIBasicUnitPriceYear = CRIBasicUnitPriceYear AND CP.CRIBasicUnitPriceMonth = CRIBasicUnitPriceMonth
                      AND CP.CRIBasicUnitPriceRevision = CRIBasicUnitPriceRevision
                      AND CP.CRIBasicUnitPriceDistrictCode = CRIBasicUnitPriceDistrictCode);
END$$

-- Basic unit prices from the ERA machine losses (the heads, sequence 1, in M_ERAMachineLosses): the machine code is
-- the basic unit price code, as it is the machine-loss code (InsertMachineLossesFromERAMachineLosses); the aggregate
-- category is the one the machine-loss file gives in its first column.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPricesFromERAMachineLosses(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastOrder BIGINT;
  SELECT COALESCE(MAX(MBUP.DisplayOrder), 0) INTO LastOrder FROM M_BasicUnitPrices MBUP
  WHERE MBUP.BasicUnitPriceYear = BasicUnitPriceYear AND MBUP.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND MBUP.BasicUnitPriceRevision = BasicUnitPriceRevision AND MBUP.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPrices
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    L.ERAMachineCode, L.ERAMachineCode, L.ERAName, NULL, NULL, L.ERAStandardName, L.BasicUnitPriceAggregateCategoryCode,
    LastOrder + ROW_NUMBER() OVER (ORDER BY L.ERACategory1Code, L.ERACategory2Code, L.ERACategory3Code,
                                            L.ERACategory4Code, L.ERACategory5Code, L.ERAMachineCode),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLosses L
  WHERE L.ERAMachineLossYear = ERAMachineLossYear AND L.ERAMachineLossMonth = ERAMachineLossMonth
    AND L.ERAMachineLossRevision = ERAMachineLossRevision AND L.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode;
END$$

-- One detail (sequence 1, type 16 = 損料 in Privizo.Types.BasicUnitPriceType, unit price type 0 = 標準単価) per
-- machine of InsertBasicUnitPricesFromERAMachineLosses, dated UpdateDate. The vendor gives several losses per
-- machine (running and common-use, per row) and none is named as its price, so Unit and UnitPrice stay empty.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceDetailsFromERAMachineLosses(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateDate DATETIME, IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  INSERT INTO M_BasicUnitPriceDetails
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    L.ERAMachineCode, 1, 16, NULL, NULL, 0, FALSE, NULL, NULL, UpdateDate, NULL, TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLosses L
  WHERE L.ERAMachineLossYear = ERAMachineLossYear AND L.ERAMachineLossMonth = ERAMachineLossMonth
    AND L.ERAMachineLossRevision = ERAMachineLossRevision AND L.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode;
END$$

-- Basic-unit-price hierarchy from the CRI categories: level 1 at the top, level 2 under its level-1 node, level 3
-- under its level-2 node; the CRI prices' basic unit prices under their level-3 node.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories1(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.CRICategory1Code), 0, 1, C.CRICategory1Code, C.CRICategory1Name, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.CRICategory1Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_CRIBasicUnitPriceCategories1 C
  WHERE C.CRIBasicUnitPriceYear = StdEnabledBasicUnitPriceYear AND C.CRIBasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
    AND C.CRIBasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
    AND C.CRIBasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode;
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories2(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.CRICategory1Code, C.CRICategory2Code), P.Node, 1,
    CONCAT(C.CRICategory1Code, C.CRICategory2Code), C.CRICategory2Name, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.CRICategory1Code, C.CRICategory2Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_CRIBasicUnitPriceCategories2 C
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = C.CRICategory1Code
  WHERE C.CRIBasicUnitPriceYear = StdEnabledBasicUnitPriceYear AND C.CRIBasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
    AND C.CRIBasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
    AND C.CRIBasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode;
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories3(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.CRICategory1Code, C.CRICategory2Code, C.CRICategory3Code), P.Node, 1,
    CONCAT(C.CRICategory1Code, C.CRICategory2Code, C.CRICategory3Code), C.CRICategory3Name, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.CRICategory1Code, C.CRICategory2Code, C.CRICategory3Code),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_CRIBasicUnitPriceCategories3 C
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(C.CRICategory1Code, C.CRICategory2Code)
  WHERE C.CRIBasicUnitPriceYear = StdEnabledBasicUnitPriceYear AND C.CRIBasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
    AND C.CRIBasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
    AND C.CRIBasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode;
END$$

-- The basic unit prices matched to a CRI price (as InsertBasicUnitPricesFromCRIBasicUnitPrices) under the level-3
-- node of the matched CRI code; a code matched into several level-3 categories stands under each.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPrices(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY I.ParentNode, I.Code), I.ParentNode, 2, NULL, NULL, I.Code,
    LastNode + ROW_NUMBER() OVER (ORDER BY I.ParentNode, I.Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM (SELECT DISTINCT MM.BasicUnitPriceCode AS Code, P.Node AS ParentNode
        FROM M_MatchCRIAndERABasicUnitPrices MM
        JOIN M_BasicUnitPriceHierarchies P
          ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
         AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
         AND P.ElementType = 1 AND P.CategoryCode = CONCAT(MM.CRICategory1Code, MM.CRICategory2Code, MM.CRICategory3Code)
        WHERE MM.BasicUnitPriceYear = BasicUnitPriceYear AND MM.BasicUnitPriceMonth = BasicUnitPriceMonth
          AND MM.BasicUnitPriceRevision = BasicUnitPriceRevision
          AND EXISTS (SELECT 1 FROM M_CRIBasicUnitPrices CP
                      WHERE CP.CRIBasicUnitPriceYear = StdEnabledBasicUnitPriceYear
                        AND CP.CRIBasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
                        AND CP.CRIBasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
                        AND CP.CRIBasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode
                        AND CP.CRICategory1Code = MM.CRICategory1Code AND CP.CRICategory2Code = MM.CRICategory2Code
                        AND CP.CRICategory3Code = MM.CRICategory3Code AND CP.CRICategory4Code = MM.CRICategory4Code)) I;
END$$

-- Basic-unit-price hierarchy from the ERA categories of one magazine: ERACategory1Code at level 1, with
-- ERACategory2Code at level 2, with ERATableCode at level 3; the ERA prices' basic unit prices under the level-3 node
-- of their table.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories1(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN StdEnabledMagazineCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code), 0, 1, C.ERACategory1Code, C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERABasicUnitPriceCategories C
  WHERE C.ERABasicUnitPriceYear = StdEnabledBasicUnitPriceYear AND C.ERABasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
    AND C.ERABasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
    AND C.ERABasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode
    AND C.ERAMagazineCode = StdEnabledMagazineCode AND C.ERAHierarchyFlag = '1';
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories2(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN StdEnabledMagazineCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code), P.Node, 1,
    CONCAT(C.ERACategory1Code, C.ERACategory2Code), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERABasicUnitPriceCategories C
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = C.ERACategory1Code
  WHERE C.ERABasicUnitPriceYear = StdEnabledBasicUnitPriceYear AND C.ERABasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
    AND C.ERABasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
    AND C.ERABasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode
    AND C.ERAMagazineCode = StdEnabledMagazineCode AND C.ERAHierarchyFlag = '2';
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories3(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN StdEnabledMagazineCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERATableCode), P.Node, 1,
    CONCAT(C.ERACategory1Code, C.ERACategory2Code, C.ERATableCode), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERATableCode),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERABasicUnitPriceCategories C
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(C.ERACategory1Code, C.ERACategory2Code)
  WHERE C.ERABasicUnitPriceYear = StdEnabledBasicUnitPriceYear AND C.ERABasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
    AND C.ERABasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
    AND C.ERABasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode
    AND C.ERAMagazineCode = StdEnabledMagazineCode AND C.ERAHierarchyFlag = '3';
END$$

-- The basic unit prices matched to an ERA price of the magazine under the level-3 node of that price's table. Only
-- codes that stand in the target's M_BasicUnitPrices are placed: a code matched to both vendors is inserted by the
-- CRI procedure, perhaps into another category.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERABasicUnitPrices(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledBasicUnitPriceYear VARCHAR(10), IN StdEnabledBasicUnitPriceMonth VARCHAR(10),
  IN StdEnabledBasicUnitPriceRevision SMALLINT, IN StdEnabledBasicUnitPriceDistrictCode VARCHAR(64),
  IN StdEnabledMagazineCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY I.ParentNode, I.Code), I.ParentNode, 2, NULL, NULL, I.Code,
    LastNode + ROW_NUMBER() OVER (ORDER BY I.ParentNode, I.Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM (SELECT DISTINCT MM.BasicUnitPriceCode AS Code, P.Node AS ParentNode
        FROM M_MatchCRIAndERABasicUnitPrices MM
        JOIN M_ERABasicUnitPrices EP
          ON EP.ERABasicUnitPriceYear = StdEnabledBasicUnitPriceYear AND EP.ERABasicUnitPriceMonth = StdEnabledBasicUnitPriceMonth
         AND EP.ERABasicUnitPriceRevision = StdEnabledBasicUnitPriceRevision
         AND EP.ERABasicUnitPriceDistrictCode = StdEnabledBasicUnitPriceDistrictCode
         AND EP.ERAMagazineCode = StdEnabledMagazineCode AND EP.ERAMaterialCode = MM.ERAMaterialCode
        JOIN M_BasicUnitPriceHierarchies P
          ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
         AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
         AND P.ElementType = 1 AND P.CategoryCode = CONCAT(EP.ERACategory1Code, EP.ERACategory2Code, EP.ERATableCode)
        JOIN M_BasicUnitPrices BUP
          ON BUP.BasicUnitPriceYear = BasicUnitPriceYear AND BUP.BasicUnitPriceMonth = BasicUnitPriceMonth
         AND BUP.BasicUnitPriceRevision = BasicUnitPriceRevision AND BUP.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
         AND BUP.BasicUnitPriceCode = MM.BasicUnitPriceCode
        WHERE MM.BasicUnitPriceYear = BasicUnitPriceYear AND MM.BasicUnitPriceMonth = BasicUnitPriceMonth
          AND MM.BasicUnitPriceRevision = BasicUnitPriceRevision) I;
END$$

-- Basic-unit-price hierarchy from the ERA machine-loss categories: level k (ERAHierarchyFlag 'k') joins the codes
-- 1..k and hangs under the node of codes 1..k-1; the machines (M_ERAMachineLosses) under the level-4 node of their
-- codes 1-4, their machine code as basic unit price code. The parameter StdEnabledMachineLosShopCode, so named by the
-- DAO, is the ERA machine-loss district.
CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories1(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledMachineLossYear VARCHAR(10), IN StdEnabledMachineLossMonth VARCHAR(10),
  IN StdEnabledMachineLossRevision SMALLINT, IN StdEnabledMachineLosShopCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code), 0, 1, C.ERACategory1Code, C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  WHERE C.ERAMachineLossYear = StdEnabledMachineLossYear AND C.ERAMachineLossMonth = StdEnabledMachineLossMonth
    AND C.ERAMachineLossRevision = StdEnabledMachineLossRevision AND C.ERAMachineLossDistrictCode = StdEnabledMachineLosShopCode
    AND C.ERAHierarchyFlag = '1';
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories2(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledMachineLossYear VARCHAR(10), IN StdEnabledMachineLossMonth VARCHAR(10),
  IN StdEnabledMachineLossRevision SMALLINT, IN StdEnabledMachineLosShopCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code), P.Node, 1,
    CONCAT(C.ERACategory1Code, C.ERACategory2Code), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = C.ERACategory1Code
  WHERE C.ERAMachineLossYear = StdEnabledMachineLossYear AND C.ERAMachineLossMonth = StdEnabledMachineLossMonth
    AND C.ERAMachineLossRevision = StdEnabledMachineLossRevision AND C.ERAMachineLossDistrictCode = StdEnabledMachineLosShopCode
    AND C.ERAHierarchyFlag = '2';
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories3(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledMachineLossYear VARCHAR(10), IN StdEnabledMachineLossMonth VARCHAR(10),
  IN StdEnabledMachineLossRevision SMALLINT, IN StdEnabledMachineLosShopCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code), P.Node, 1,
    CONCAT(C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(C.ERACategory1Code, C.ERACategory2Code)
  WHERE C.ERAMachineLossYear = StdEnabledMachineLossYear AND C.ERAMachineLossMonth = StdEnabledMachineLossMonth
    AND C.ERAMachineLossRevision = StdEnabledMachineLossRevision AND C.ERAMachineLossDistrictCode = StdEnabledMachineLosShopCode
    AND C.ERAHierarchyFlag = '3';
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories4(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledMachineLossYear VARCHAR(10), IN StdEnabledMachineLossMonth VARCHAR(10),
  IN StdEnabledMachineLossRevision SMALLINT, IN StdEnabledMachineLosShopCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code, C.ERACategory4Code),
    P.Node, 1, CONCAT(C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code, C.ERACategory4Code), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code, C.ERACategory4Code),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code)
  WHERE C.ERAMachineLossYear = StdEnabledMachineLossYear AND C.ERAMachineLossMonth = StdEnabledMachineLossMonth
    AND C.ERAMachineLossRevision = StdEnabledMachineLossRevision AND C.ERAMachineLossDistrictCode = StdEnabledMachineLosShopCode
    AND C.ERAHierarchyFlag = '4';
END$$

CREATE OR REPLACE PROCEDURE InsertBasicUnitPriceHierarchiesFromERAMachineLosses(
  IN BasicUnitPriceYear VARCHAR(10), IN BasicUnitPriceMonth VARCHAR(10), IN BasicUnitPriceRevision SMALLINT,
  IN BasicUnitPriceCategoryCode VARCHAR(64),
  IN StdEnabledMachineLossYear VARCHAR(10), IN StdEnabledMachineLossMonth VARCHAR(10),
  IN StdEnabledMachineLossRevision SMALLINT, IN StdEnabledMachineLosShopCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_BasicUnitPriceHierarchies H
  WHERE H.BasicUnitPriceYear = BasicUnitPriceYear AND H.BasicUnitPriceMonth = BasicUnitPriceMonth
    AND H.BasicUnitPriceRevision = BasicUnitPriceRevision AND H.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode;

  INSERT INTO M_BasicUnitPriceHierarchies
  SELECT BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY P.Node, L.ERACategory5Code, L.ERAMachineCode), P.Node, 2, NULL, NULL, L.ERAMachineCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY P.Node, L.ERACategory5Code, L.ERAMachineCode), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLosses L
  JOIN M_BasicUnitPriceHierarchies P
    ON P.BasicUnitPriceYear = BasicUnitPriceYear AND P.BasicUnitPriceMonth = BasicUnitPriceMonth
   AND P.BasicUnitPriceRevision = BasicUnitPriceRevision AND P.BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(L.ERACategory1Code, L.ERACategory2Code, L.ERACategory3Code, L.ERACategory4Code)
  WHERE L.ERAMachineLossYear = StdEnabledMachineLossYear AND L.ERAMachineLossMonth = StdEnabledMachineLossMonth
    AND L.ERAMachineLossRevision = StdEnabledMachineLossRevision AND L.ERAMachineLossDistrictCode = StdEnabledMachineLosShopCode;
END$$

-- Machine losses from the ERA machine losses (the heads, sequence 1): the machine code is the machine-loss code, the
-- one the estimate's machine-loss references [L.code.sequence.column] name.
CREATE OR REPLACE PROCEDURE InsertMachineLossesFromERAMachineLosses(
  IN MachineLossYear VARCHAR(10), IN MachineLossMonth VARCHAR(10), IN MachineLossRevision SMALLINT,
  IN MachineLossCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastOrder BIGINT;
  SELECT COALESCE(MAX(MML.DisplayOrder), 0) INTO LastOrder FROM M_MachineLosses MML
  WHERE MML.MachineLossYear = MachineLossYear AND MML.MachineLossMonth = MachineLossMonth
    AND MML.MachineLossRevision = MachineLossRevision AND MML.MachineLossCategoryCode = MachineLossCategoryCode;

  INSERT INTO M_MachineLosses
  SELECT MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode,
    L.ERAMachineCode, L.ERAName, L.ERAStandardName,
    LastOrder + ROW_NUMBER() OVER (ORDER BY L.ERACategory1Code, L.ERACategory2Code, L.ERACategory3Code,
                                            L.ERACategory4Code, L.ERACategory5Code, L.ERAMachineCode),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLosses L
  WHERE L.ERAMachineLossYear = ERAMachineLossYear AND L.ERAMachineLossMonth = ERAMachineLossMonth
    AND L.ERAMachineLossRevision = ERAMachineLossRevision AND L.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode;
END$$

-- Machine-loss details from the ERA rows: each row goes to the machine whose head (M_ERAMachineLosses) has the same
-- category codes 1-5, its ERA sequence as MachineLossSequence, the other columns by name.
CREATE OR REPLACE PROCEDURE InsertMachineLossDetailsFromERAMachineLossDetails(
  IN MachineLossYear VARCHAR(10), IN MachineLossMonth VARCHAR(10), IN MachineLossRevision SMALLINT,
  IN MachineLossCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  INSERT INTO M_MachineLossDetails
  SELECT MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode,
    L.ERAMachineCode, D.ERASequence, D.ERARowName, D.ERAEngineOutput, D.ERAMachineWeight, D.ERABasePrice,
    D.ERAStandardUseYears, D.ERAStandardRunningTime, D.ERAStandardRunningDate, D.ERAStandardCommonUseDate,
    D.ERAMaintenanceRepairCostRate, D.ERAMaintenanceRepairCostRatePeriodic, D.ERAMaintenanceRepairCostRateOnSite,
    D.ERAAnnualControlCostRate, D.ERAMachineRelicRate, D.ERALossRateExponentiation, D.ERAUsageType,
    D.ERARunningLossRate, D.ERARunningLoss, D.ERACommonUseLossRate, D.ERACommonUseLoss,
    D.ERARunningConversionLossRate, D.ERARunningConversionLoss, D.ERACommonUseConversionLossRate, D.ERACommonUseConversionLoss,
    D.ERAOnSiteRepairCostHour, D.ERARunningPreDay, D.ERACommonUsePreDay, D.ERAFuelConsumptionRate, D.ERAFuelType,
    D.ERAFuelConsumption, TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossDetails D
  JOIN M_ERAMachineLosses L
    ON L.ERAMachineLossYear = D.ERAMachineLossYear AND L.ERAMachineLossMonth = D.ERAMachineLossMonth
   AND L.ERAMachineLossRevision = D.ERAMachineLossRevision AND L.ERAMachineLossDistrictCode = D.ERAMachineLossDistrictCode
   AND L.ERACategory1Code = D.ERACategory1Code AND L.ERACategory2Code = D.ERACategory2Code
   AND L.ERACategory3Code = D.ERACategory3Code AND L.ERACategory4Code = D.ERACategory4Code
   AND L.ERACategory5Code = D.ERACategory5Code
  WHERE D.ERAMachineLossYear = ERAMachineLossYear AND D.ERAMachineLossMonth = ERAMachineLossMonth
    AND D.ERAMachineLossRevision = ERAMachineLossRevision AND D.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode;
END$$

-- Machine-loss hierarchy from the ERA machine-loss categories and machines, built as the basic-unit-price one above
-- (InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories1-4, ...FromERAMachineLosses).
CREATE OR REPLACE PROCEDURE InsertMachineLossHierarchiesFromERAMachineLossCategories1(
  IN MachineLossYear VARCHAR(10), IN MachineLossMonth VARCHAR(10), IN MachineLossRevision SMALLINT,
  IN MachineLossCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_MachineLossHierarchies H
  WHERE H.MachineLossYear = MachineLossYear AND H.MachineLossMonth = MachineLossMonth
    AND H.MachineLossRevision = MachineLossRevision AND H.MachineLossCategoryCode = MachineLossCategoryCode;

  INSERT INTO M_MachineLossHierarchies
  SELECT MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code), 0, 1, C.ERACategory1Code, C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  WHERE C.ERAMachineLossYear = ERAMachineLossYear AND C.ERAMachineLossMonth = ERAMachineLossMonth
    AND C.ERAMachineLossRevision = ERAMachineLossRevision AND C.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode
    AND C.ERAHierarchyFlag = '1';
END$$

CREATE OR REPLACE PROCEDURE InsertMachineLossHierarchiesFromERAMachineLossCategories2(
  IN MachineLossYear VARCHAR(10), IN MachineLossMonth VARCHAR(10), IN MachineLossRevision SMALLINT,
  IN MachineLossCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_MachineLossHierarchies H
  WHERE H.MachineLossYear = MachineLossYear AND H.MachineLossMonth = MachineLossMonth
    AND H.MachineLossRevision = MachineLossRevision AND H.MachineLossCategoryCode = MachineLossCategoryCode;

  INSERT INTO M_MachineLossHierarchies
  SELECT MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code), P.Node, 1,
    CONCAT(C.ERACategory1Code, C.ERACategory2Code), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  JOIN M_MachineLossHierarchies P
    ON P.MachineLossYear = MachineLossYear AND P.MachineLossMonth = MachineLossMonth
   AND P.MachineLossRevision = MachineLossRevision AND P.MachineLossCategoryCode = MachineLossCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = C.ERACategory1Code
  WHERE C.ERAMachineLossYear = ERAMachineLossYear AND C.ERAMachineLossMonth = ERAMachineLossMonth
    AND C.ERAMachineLossRevision = ERAMachineLossRevision AND C.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode
    AND C.ERAHierarchyFlag = '2';
END$$

CREATE OR REPLACE PROCEDURE InsertMachineLossHierarchiesFromERAMachineLossCategories3(
  IN MachineLossYear VARCHAR(10), IN MachineLossMonth VARCHAR(10), IN MachineLossRevision SMALLINT,
  IN MachineLossCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_MachineLossHierarchies H
  WHERE H.MachineLossYear = MachineLossYear AND H.MachineLossMonth = MachineLossMonth
    AND H.MachineLossRevision = MachineLossRevision AND H.MachineLossCategoryCode = MachineLossCategoryCode;

  INSERT INTO M_MachineLossHierarchies
  SELECT MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code), P.Node, 1,
    CONCAT(C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  JOIN M_MachineLossHierarchies P
    ON P.MachineLossYear = MachineLossYear AND P.MachineLossMonth = MachineLossMonth
   AND P.MachineLossRevision = MachineLossRevision AND P.MachineLossCategoryCode = MachineLossCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(C.ERACategory1Code, C.ERACategory2Code)
  WHERE C.ERAMachineLossYear = ERAMachineLossYear AND C.ERAMachineLossMonth = ERAMachineLossMonth
    AND C.ERAMachineLossRevision = ERAMachineLossRevision AND C.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode
    AND C.ERAHierarchyFlag = '3';
END$$

CREATE OR REPLACE PROCEDURE InsertMachineLossHierarchiesFromERAMachineLossCategories4(
  IN MachineLossYear VARCHAR(10), IN MachineLossMonth VARCHAR(10), IN MachineLossRevision SMALLINT,
  IN MachineLossCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_MachineLossHierarchies H
  WHERE H.MachineLossYear = MachineLossYear AND H.MachineLossMonth = MachineLossMonth
    AND H.MachineLossRevision = MachineLossRevision AND H.MachineLossCategoryCode = MachineLossCategoryCode;

  INSERT INTO M_MachineLossHierarchies
  SELECT MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code, C.ERACategory4Code),
    P.Node, 1, CONCAT(C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code, C.ERACategory4Code), C.ERACategoryName, NULL,
    LastNode + ROW_NUMBER() OVER (ORDER BY C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code, C.ERACategory4Code),
    TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLossCategories C
  JOIN M_MachineLossHierarchies P
    ON P.MachineLossYear = MachineLossYear AND P.MachineLossMonth = MachineLossMonth
   AND P.MachineLossRevision = MachineLossRevision AND P.MachineLossCategoryCode = MachineLossCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(C.ERACategory1Code, C.ERACategory2Code, C.ERACategory3Code)
  WHERE C.ERAMachineLossYear = ERAMachineLossYear AND C.ERAMachineLossMonth = ERAMachineLossMonth
    AND C.ERAMachineLossRevision = ERAMachineLossRevision AND C.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode
    AND C.ERAHierarchyFlag = '4';
END$$

CREATE OR REPLACE PROCEDURE InsertMachineLossHierarchiesFromERAMachineLosses(
  IN MachineLossYear VARCHAR(10), IN MachineLossMonth VARCHAR(10), IN MachineLossRevision SMALLINT,
  IN MachineLossCategoryCode VARCHAR(64),
  IN ERAMachineLossYear VARCHAR(10), IN ERAMachineLossMonth VARCHAR(10), IN ERAMachineLossRevision SMALLINT,
  IN ERAMachineLossDistrictCode VARCHAR(64),
  IN UpdateUserCode INT, IN UpdateTimestamp DATETIME)
BEGIN
  DECLARE LastNode BIGINT;
  SELECT COALESCE(MAX(H.Node), 0) INTO LastNode FROM M_MachineLossHierarchies H
  WHERE H.MachineLossYear = MachineLossYear AND H.MachineLossMonth = MachineLossMonth
    AND H.MachineLossRevision = MachineLossRevision AND H.MachineLossCategoryCode = MachineLossCategoryCode;

  INSERT INTO M_MachineLossHierarchies
  SELECT MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY P.Node, L.ERACategory5Code, L.ERAMachineCode), P.Node, 2, NULL, NULL, L.ERAMachineCode,
    LastNode + ROW_NUMBER() OVER (ORDER BY P.Node, L.ERACategory5Code, L.ERAMachineCode), TRUE, UpdateUserCode, UpdateTimestamp
  FROM M_ERAMachineLosses L
  JOIN M_MachineLossHierarchies P
    ON P.MachineLossYear = MachineLossYear AND P.MachineLossMonth = MachineLossMonth
   AND P.MachineLossRevision = MachineLossRevision AND P.MachineLossCategoryCode = MachineLossCategoryCode
   AND P.ElementType = 1 AND P.CategoryCode = CONCAT(L.ERACategory1Code, L.ERACategory2Code, L.ERACategory3Code, L.ERACategory4Code)
  WHERE L.ERAMachineLossYear = ERAMachineLossYear AND L.ERAMachineLossMonth = ERAMachineLossMonth
    AND L.ERAMachineLossRevision = ERAMachineLossRevision AND L.ERAMachineLossDistrictCode = ERAMachineLossDistrictCode;
END$$

DELIMITER ;
