-- savedcontacts.db: the contacts found per website.
CREATE TABLE IF NOT EXISTS websitecontacts (website TEXT, fullname TEXT, email TEXT, countrycode TEXT, source TEXT);
