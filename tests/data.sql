INSERT INTO zl_user (userid, username, regtime, parentuserid) VALUES
(1, 'anna', '2024-01-01', NULL), (2, 'ben', '2024-01-02', 1), (3, 'cem', '2024-01-03', 2),
(4, 'dora', '2024-01-04', 3), (5, 'emre', '2024-01-05', NULL), (9, 'zeki', '2024-01-09', NULL);
INSERT INTO zl_userbase (userid, truename) VALUES (1, 'Anna Ak'), (2, 'Ben Bal'), (3, 'Cem Can');
INSERT INTO ZL_Orderinfo (UserID, ordersamount, Settle, Promoter) VALUES
(1, 50, 1, 0), (2, 100, 1, 1), (3, 200, 1, 2), (4, 400, 1, 3), (2, 1000, 0, 1);
INSERT INTO ZL_CpsClick (UserID, PromotionCode, Traffic, IP, CreateTime) VALUES
(1, 'a1', 1, '10.0.0.1', '2024-02-01'), (2, 'b2', 1, '10.0.0.2', '2024-02-01'), (2, 'b2', 1, '10.0.0.2', '2024-02-02'),
(3, 'c3', 1, '10.0.0.3', '2024-02-01'), (3, 'c3', 1, '10.0.0.3', '2024-02-02'), (3, 'c3', 1, '10.0.0.3', '2024-02-03'),
(4, 'd4', 1, '10.0.0.4', '2024-02-01'), (4, 'd4', 1, '10.0.0.4', '2024-02-02'), (4, 'd4', 1, '10.0.0.4', '2024-02-03'),
(4, 'd4', 1, '10.0.0.4', '2024-02-04');
