/*
 * Registers with AutoMapper a map from CurrentInstallmentList to CancelInstallments. The two
 * classes declare the same property names and types, so the default by-name rule copies every
 * property without member-level setup.
 */
using AutoMapper;
using SelviNex.Application.Responses.Installments;

namespace SelviNex.Application.Mappings
{
    public class CurrentInstallmentProfile : Profile
    {
        public CurrentInstallmentProfile()
        {
            CreateMap<CurrentInstallmentList, CancelInstallments>();
        }
    }
}
