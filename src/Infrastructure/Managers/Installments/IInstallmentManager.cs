/*
 * Current and next installment queries for a member and branch on a date, each paired with an
 * export call that returns the server's reply as raw text.
 */
using SelviNex.Application.Responses.Installments;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Installments
{
    public interface IInstallmentManager
    {
        Task<IResult<CurrentInstallmentResponse>> GetCurrentInstallment(string memberId, string date, string branchId);

        Task<string> ExportCurrentInstallmentToExcelAsync(string memberId, string date, string branchId);

        Task<IResult<List<NextInstallmentResponse>>> GetNextInstallment(string branchId, string memberId, string date);

        Task<string> ExportToExcelAsync(string branchId, string memberId, string date);
    }
}
