/*
 * Callback signature carrying a changed or affected custom template.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public delegate void CustomTemplateDelegate(CustomTemplateDto template);
