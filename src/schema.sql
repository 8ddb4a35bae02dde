CREATE TABLE [ZL_CpsClick] (
    [ID] int IDENTITY(1,1) PRIMARY KEY,
    [UserID] int NOT NULL,
    [PromotionCode] nvarchar(255) NULL,
    [Traffic] int NULL,
    [IP] nvarchar(50) NULL,
    [CreateTime] datetime NULL
);
CREATE TABLE [ZL_Orderinfo] (
    [ID] int IDENTITY(1,1) PRIMARY KEY,
    [UserID] int NOT NULL,
    [ordersamount] money NOT NULL,
    [Settle] int NOT NULL,
    [Promoter] int NOT NULL
);
CREATE TABLE [zl_user] (
    [userid] int PRIMARY KEY,
    [username] nvarchar(255) NOT NULL,
    [regtime] datetime NULL,
    [parentuserid] int NULL
);
CREATE TABLE [zl_userbase] (
    [userid] int PRIMARY KEY,
    [truename] nvarchar(255) NULL
);
