-- Tables of the BDContas database that the program's jobs use (T-SQL, applied through the SQL Server stand-in).
-- Each statement ends with a line that holds only GO.

-- Shared: control table, SQL queue, PIX bill rows (actions -1, 0, 17, 18)


-- Executed work orders and photos (actions 3, 13, 16, 19)


-- Work orders (actions 10, 11, 12, 20)


-- Reading grids and readings (actions 7, 8, 15)


-- Card payment (action 4)


-- E-mail and app notifications (actions 5, 6)


-- Collection XML (action 1)

