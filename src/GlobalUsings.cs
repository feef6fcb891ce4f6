// The Relyon and Jalsano names of these business objects denote one type each.
global using CompanyBranch = Jalsano.TDS.BusinessObjects.Company.CompanyBranch;
global using CountryCode = Jalsano.TDS.BusinessObjects.CountryCode;
global using TaxSections = Jalsano.TDS.BusinessObjects.TaxSections;
global using State = Jalsano.TDS.BusinessObjects.State;
global using Form15HBasic = Jalsano.TDS.BusinessObjects.Form15GH.Form15HBasic;
global using FormType = Jalsano.Framework.FormType;
global using CVIA80C = Jalsano.TDS.BusinessObjects.CVIA80C;
