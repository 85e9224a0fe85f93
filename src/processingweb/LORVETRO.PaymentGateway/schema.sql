-- PostgreSQL schema of the payment gateway: banks, their products, and the stored procedures the pages call, as functions
CREATE TABLE tbl_Bank (
    sBankId        text PRIMARY KEY,
    sBankName      text NOT NULL,
    sInterfaceType text NOT NULL,
    bActive        boolean NOT NULL DEFAULT true
);

CREATE TABLE tbl_BankProduct (
    sBankId      text NOT NULL REFERENCES tbl_Bank,
    sProductId   text NOT NULL,
    sProductName text NOT NULL,
    sMerchantId  text NOT NULL,
    nGroupId     integer NOT NULL,
    PRIMARY KEY (sBankId, sProductId, nGroupId)
);

-- without a bank id: a "Select Bank" row, then every active bank; with one: that bank when it is active
CREATE FUNCTION stp_GetActiveBankDetails(p_BankId text DEFAULT NULL)
RETURNS TABLE ("sBankId" text, "sBankName" text, "sInterfaceType" text) AS $$
    SELECT sBankId, sBankName, sInterfaceType FROM (
        SELECT 0 AS nOrder, '' AS sBankId, 'Select Bank' AS sBankName, '' AS sInterfaceType WHERE p_BankId IS NULL
        UNION ALL
        SELECT 1, sBankId, sBankName, sInterfaceType FROM tbl_Bank WHERE bActive AND (p_BankId IS NULL OR sBankId = p_BankId)
    ) t ORDER BY nOrder, sBankId
$$ LANGUAGE sql;

CREATE FUNCTION stp_GetProductsForBank(p_BankId text, p_ManagerVersion text)
RETURNS TABLE ("sProductId" text, "sProductName" text) AS $$
    SELECT DISTINCT sProductId, sProductName FROM tbl_BankProduct WHERE sBankId = p_BankId ORDER BY sProductName
$$ LANGUAGE sql;

CREATE FUNCTION stp_GetBankMerchantAndGroupId(p_BankId text, p_ProductId text, p_GroupId text DEFAULT NULL)
RETURNS TABLE ("sMerchantId" text, "nGroupId" integer) AS $$
    SELECT sMerchantId, nGroupId FROM tbl_BankProduct
    WHERE sBankId = p_BankId AND sProductId = p_ProductId AND (p_GroupId IS NULL OR nGroupId::text = p_GroupId)
    ORDER BY nGroupId
$$ LANGUAGE sql;
