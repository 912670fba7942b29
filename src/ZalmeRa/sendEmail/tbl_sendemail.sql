CREATE TABLE tbl_sendemail (id INTEGER PRIMARY KEY, "from", "to", cc, subject, body, sent TEXT DEFAULT '0');
