/*
 * Returns an array of PlanDto. The constructor throws on null, and validation requires the array,
 * though it may be empty.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Plans;

public class FetchPlansResponseV1 : IResponse
{
    protected FetchPlansResponseV1()
    {
    }

    public FetchPlansResponseV1(PlanDto[] plans)
    {
        Plans = plans ?? throw new ArgumentNullException(nameof(plans));
    }

    [Required]
    public PlanDto[] Plans { get; set; }
}
