/*
 * Component code-behind, limited to authorized users, that flags the supplied file path as a PDF
 * when it ends in .pdf.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace SelviNex.Client.Pages.LoanPaymentApprove
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    public partial class ViewImage
    {
        private bool ispdf;

        [Parameter]
        public string ImagePath { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Lowercasing first makes "scan.PDF" match as well.
            if (ImagePath.ToLower().EndsWith(".pdf"))
            {
                ispdf = true;
            }
        }
    }
}
