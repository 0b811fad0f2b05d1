/*
 * Registers routes over the Store's loan payment requests: a filtered search, the payment, saving,
 * banking and installment rows of one request, a status change, a priority list, and an approval
 * that sets status, approval day and time and a voucher number. Routes that read or change
 * requests hold the lock on store.Sync. Some routes constrain the id to int, while others take a
 * string parsed by Find, where an unparsable id counts as not found.
 */
using SelviNex.Application.Enums;
using SelviNex.Application.Requests.LoanRequestModel;
using SelviNex.Application.Responses.Installments;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Application.Responses.MorePaymentDetailsResponseModel;
using SelviNex.Application.Responses.Priority;
using SelviNex.Server.Data;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of loan payment requests: the list, their payment rows, approve and reject.</summary>
    public static class LoanPaymentRequestsApi
    {
        private const string NotFound = "Loan payment request not found.";

        public static void Map(RouteGroupBuilder api)
        {
            api.MapPost("loanpaymentrequest/search", (LoanPaymentRequestModel filter, Store store) =>
            {
                lock (store.Sync)
                {
                    return Result<List<LoanPaymentResponseModel>>.Success(Search(store, filter));
                }
            });
            api.MapGet("loanpaymentrequest/{id:int}/morepay", (int id) =>
                Result<List<MorePaymentDetailsResponseModel>>.Success(new List<MorePaymentDetailsResponseModel>()));
            api.MapPut("loanpaymentrequest/{id:int}/status/{status:int}", (int id, int status, Store store) =>
            {
                lock (store.Sync)
                {
                    var request = store.LoanPaymentRequests.Requests.FirstOrDefault(r => r.Id == id);
                    if (request == null)
                    {
                        return Result.Fail(NotFound);
                    }
                    if (!Enum.IsDefined(typeof(Status), status))
                    {
                        return Result.Fail("Unknown status.");
                    }
                    request.StatusId = status;
                    return Result.Success();
                }
            });
            api.MapGet("loanpaymentapprove/priority", (Store store) =>
                Result<List<PriorityResponseModel>>.Success(store.LoanPaymentRequests.Priorities.OrderBy(p => p.priority).ToList()));
            api.MapGet("loanpaymentapprove/{id}/payments", (string id, Store store) =>
                Rows(store, id, r => r.Payments.ToList()));
            api.MapGet("loanpaymentapprove/{id}/saving", (string id, Store store) =>
                Rows(store, id, r => r.Savings.ToList()));
            api.MapGet("loanpaymentapprove/{id}/banking", (string id, Store store) =>
                Rows(store, id, r => r.Banking.Select(b => new LoanBankingResponse { BankName = b.BankName, Amount = b.Amount, ImagePath = Receipt(b.ReceiptFile) }).ToList()));
            api.MapGet("loanpaymentapprove/{id}/installments", (string id, Store store) =>
                Rows(store, id, r => InstallmentsApi.CurrentDues(store, r.MemberId)));
            api.MapPost("loanpaymentapprove/{id}/approve", (string id, Store store) =>
            {
                lock (store.Sync)
                {
                    var request = Find(store, id);
                    if (request == null)
                    {
                        return Result.Fail(NotFound);
                    }
                    if (request.StatusId != (int)Status.PENDING)
                    {
                        return Result.Success("Request is not pending");
                    }
                    var now = DateTime.Now;
                    request.StatusId = (int)Status.APPROVED;
                    request.ApprovedDay = (now.Date - store.OperatingDate).Days;
                    request.ApprovedTime = now.ToString("HH:mm");
                    request.VoucherNo = $"LPV-{store.LoanPaymentRequests.Requests.Count(r => r.VoucherNo != null) + 1:D4}";
                    return Result.Success("OK");
                }
            });
        }

        /// <summary>
        /// The requests that pass the filter (-1 status or branch, and an empty or "-1" member,
        /// mean all; the deposit date inside the range, both ends included), newest first, numbered.
        /// </summary>
        private static List<LoanPaymentResponseModel> Search(Store store, LoanPaymentRequestModel filter)
        {
            var anyMember = string.IsNullOrEmpty(filter.MemberId) || filter.MemberId == "-1";
            return store.LoanPaymentRequests.Requests
                .Select(r => (Row: r, Member: store.Member(r.MemberId), DepositDate: store.Day(r.DepositDay)))
                .Where(x => filter.StatusId == -1 || x.Row.StatusId == filter.StatusId)
                .Where(x => filter.BranchId == -1 || x.Member.BranchId == filter.BranchId)
                .Where(x => anyMember || x.Row.MemberId == filter.MemberId)
                .Where(x => filter.FromDate.Date <= x.DepositDate && x.DepositDate <= filter.ToDate.Date)
                .OrderByDescending(x => x.DepositDate)
                .ThenByDescending(x => x.Row.Id)
                .Select((x, i) => Response(store, x.Row, x.Member, x.DepositDate, i + 1))
                .ToList();
        }

        private static LoanPaymentResponseModel Response(Store store, LoanPaymentRequestRow row, MemberRow member, DateTime depositDate, int sn)
        {
            var amount = row.Payments.Sum(p => p.Amount);
            var savingAmount = row.Savings.Sum(s => s.Amount);
            return new LoanPaymentResponseModel
            {
                Id = row.Id,
                SN = sn,
                MemberId = member.MemberId,
                MemberName = member.MemberName,
                FullMemberName = $"{member.MemberName} ({member.MemberId})",
                BranchId = member.BranchId,
                BranchName = store.Branches.FirstOrDefault(b => b.Id == member.BranchId)?.Name,
                StatusId = row.StatusId,
                Status = Enum.IsDefined(typeof(Status), row.StatusId) ? StatusText((Status)row.StatusId) : null,
                DepositDate = depositDate,
                RequestedDateTime = $"{ConvertNE.ConvertEToNWithDash(depositDate)} {row.RequestedTime}",
                ApprovedDate = row.ApprovedDay.HasValue ? $"{ConvertNE.ConvertEToNWithDash(store.Day(row.ApprovedDay.Value))} {row.ApprovedTime}" : null,
                RequestedAmount = amount + savingAmount,
                Amount = amount,
                SavingAmount = savingAmount,
                DepositPurpose = row.DepositPurpose,
                BankName = row.Banking.FirstOrDefault()?.BankName,
                ImagePath = Receipt(row.ReceiptFile),
                VoucherNo = row.VoucherNo,
            };
        }

        private static string StatusText(Status status) => status switch
        {
            Status.PENDING => "Pending",
            Status.APPROVED => "Approved",
            _ => "Rejected",
        };

        private static string Receipt(string file) => file == null ? null : $"/receipts/{file}";

        private static LoanPaymentRequestRow Find(Store store, string id) =>
            int.TryParse(id, out var key) ? store.LoanPaymentRequests.Requests.FirstOrDefault(r => r.Id == key) : null;

        private static Result<List<T>> Rows<T>(Store store, string id, Func<LoanPaymentRequestRow, List<T>> rows)
        {
            lock (store.Sync)
            {
                var request = Find(store, id);
                return request == null ? Result<List<T>>.Fail(NotFound) : Result<List<T>>.Success(rows(request));
            }
        }
    }
}
