/*
 * Descriptive text and a website URL for an exhibitor's company. Exhibitor's copy constructor
 * copies it through the constructor below, and because all three fields are strings, the result is
 * independent.
 */
namespace OblaDor.Maui.Core.Models
{
    public class CompanyInformation
    {
        public string?      briefDescription            { get; set; }
        public string?      companyWebsiteUrl           { get; set; }
        public string?      completeDescription         { get; set; }

        public CompanyInformation()
        {
        }

        // Copy constructor
        public CompanyInformation(CompanyInformation companyInformation)
        {
            briefDescription        = companyInformation.briefDescription;
            companyWebsiteUrl       = companyInformation.companyWebsiteUrl;
            completeDescription     = companyInformation.completeDescription;
        }
    }
}
