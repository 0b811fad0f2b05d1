using MiniExcelLibs;
using SelviNex.Application.Features.TableSetup.Queries.GetAll;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Server.Data;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Server.Api
{
    /// <summary>Routes: day close, lookup tables, members by branch, interest rates.</summary>
    public static class SharedApi
    {
        private static readonly string[] NepaliMonths = { "Baishakh", "Jestha", "Ashadh", "Shrawan", "Bhadra", "Ashwin", "Kartik", "Mangsir", "Poush", "Magh", "Falgun", "Chaitra" };

        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("validatedaycloselogs/{branchId}", (string branchId, Store store) =>
                int.TryParse(branchId, out var id) && store.DayClose.TryGetValue(id, out var date)
                    ? Result<DateTime>.Success(date)
                    : Result<DateTime>.Fail("Branch not found"));
            api.MapGet("tablesetup/{tableName}", (string tableName, Store store) =>
            {
                var rows = Table(tableName, store);
                return rows == null ? Result<List<GetAllTableSetupResponse>>.Fail("Table not found") : Result<List<GetAllTableSetupResponse>>.Success(rows);
            });
            api.MapGet("clientinfo/members/{branchId:int}", (int branchId, Store store) =>
                Result<List<MemberByBranchResponseModel>>.Success(store.Members
                    .Where(m => branchId == -1 || m.BranchId == branchId)
                    .Select(m => new MemberByBranchResponseModel { MemberId = m.MemberId, MemberName = m.MemberName })
                    .ToList()));
            api.MapGet("loanlist/interestrate", (Store store) => Result<List<InterestRateResponse>>.Success(InterestRates(store)));
            api.MapGet("loanlist/interestrate/export", (Store store) => Excel(InterestRates(store)));
        }

        private static List<InterestRateResponse> InterestRates(Store store) => store.InterestRates
            .Select((r, i) => new InterestRateResponse { SN = i + 1, ProductName = r.ProductName, InterestRate = r.InterestRate, RebatePercent = r.RebatePercent })
            .ToList();

        /// <summary>The rows as a one-sheet .xlsx (header row from the property names), base64.</summary>
        public static string Excel<T>(IEnumerable<T> rows)
        {
            using var stream = new MemoryStream();
            stream.SaveAs(rows);
            return Convert.ToBase64String(stream.ToArray());
        }

        private static List<GetAllTableSetupResponse> Table(string tableName, Store store)
        {
            switch (tableName)
            {
                case "Branch":
                    return store.Branches.Select(b => new GetAllTableSetupResponse { Id = b.Id, Name = b.Name }).ToList();
                case "tblStatus":
                    return new[] { "Pending", "Approved", "Rejected" }.Select((s, i) => new GetAllTableSetupResponse { Id = i + 1, Name = s }).ToList();
                case "tblYear":
                    var year = int.Parse(ConvertNE.ConvertEToNWithDash(store.OperatingDate).Substring(0, 4));
                    return Enumerable.Range(year - 2, 3).Select(y => new GetAllTableSetupResponse { Id = y, Name = y.ToString() }).ToList();
                case "tblMonthNepali":
                    return NepaliMonths.Select((m, i) => new GetAllTableSetupResponse { Id = i + 1, Name = m }).ToList();
                default:
                    return null;
            }
        }
    }
}
