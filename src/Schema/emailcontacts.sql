-- emailcontacts.db: the collected emails, the websites to look up, and the emails' checks.
CREATE TABLE IF NOT EXISTS emailcontacts (email TEXT PRIMARY KEY, fullname TEXT, webaddress TEXT, source TEXT, used INTEGER);
CREATE TABLE IF NOT EXISTS websites (website TEXT);
CREATE TABLE IF NOT EXISTS saveemails (website TEXT, websiteknown INTEGER);
