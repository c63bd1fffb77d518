/*
 * Holds one plan's data for display: its id, name, feature and pricing text lines, availability
 * flag and three integer allowances, all set once in the constructor. The arrays are stored as
 * given, so anyone holding the same arrays sees later changes to their elements.
 */
using System;
using NorreVio.App.Client.Services;

namespace NorreVio.App.Client.Services.Plans;

public class PlanViewModel
{
    public PlanViewModel(
        Guid id,
        string name,
        string[] features,
        string[] pricing,
        bool isAvailable,
        int allowsActiveUsers,
        int allowsCustomDomains,
        int allowsCustomTemplates)
    {
        Id = id;
        Name = name;
        Features = features;
        Pricing = pricing;
        IsAvailable = isAvailable;
        AllowsActiveUsers = allowsActiveUsers;
        AllowsCustomDomains = allowsCustomDomains;
        AllowsCustomTemplates = allowsCustomTemplates;
    }

    /// <summary>
    /// The id of the plan.
    /// </summary>
    public Guid Id { get; }

    public string Name { get; }

    public string[] Features { get; }

    public string[] Pricing { get; }

    public bool IsAvailable { get; }

    public int AllowsActiveUsers { get; }

    public int AllowsCustomDomains { get; }

    public int AllowsCustomTemplates { get; }
}
