using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using NorreVio.Common.ExtensionMethods;
using System.Reflection;

namespace NorreVio.App.Client.Pages;

public static class ComponentBaseSafeRenderingExtensionMethods
{
    // Field that stores the Render function delegate
    private static readonly FieldInfo _renderFragmentField;

    // Private fields from ComponentBase needed for clean rendering after error recovery
    private static readonly FieldInfo _hasPendingQueuedRenderField;
    private static readonly FieldInfo _hasNeverRenderedField;

    private static readonly ILogger _logger;

    // Static constructor for one-time reflection initialization
    static ComponentBaseSafeRenderingExtensionMethods()
    {
        // Gets the field named "_renderFragment" from ComponentBase type
        _renderFragmentField = typeof(ComponentBase).GetField("_renderFragment", BindingFlags.Instance | BindingFlags.NonPublic).AssertNotNull();

        _hasPendingQueuedRenderField = typeof(ComponentBase).GetField("_hasPendingQueuedRender", BindingFlags.NonPublic | BindingFlags.Instance).AssertNotNull();

        _hasNeverRenderedField = typeof(ComponentBase).GetField("_hasNeverRendered", BindingFlags.NonPublic | BindingFlags.Instance).AssertNotNull();

        _logger = Log.ForContext("SourceContext", typeof(ComponentBaseSafeRenderingExtensionMethods).FullName);
    }

    // Sets up error-handling render wrapper
    public static void AttachSafeRenderChecks(this ComponentBase component)
    {
        // The check runs before any reflection, so a null component fails with a clear argument
        // error.
        if (component == null)
        {
            throw new ArgumentNullException("component");
        }

        // Capture the original render function
        var renderFragment = (RenderFragment)_renderFragmentField.GetValue(component).AssertNotNull();

        // Create a new render delegate that wraps the original with error handling
        _renderFragmentField.SetValue(component, (RenderFragment)((RenderTreeBuilder builder) =>
        {
            // Any exception from validation or rendering is logged and swallowed, so one failing
            // component does not stop the whole render batch.
            try
            {
                // These two lines are necessary to clear any pending render requests that are queued.
                _hasNeverRenderedField.SetValue(component, false);
                _hasPendingQueuedRenderField.SetValue(component, false);

                // It is safe to render the component if and only if the model is in a valid state.
                if (component.IsSafeToRender())
                {
                    // When validation fails, nothing is emitted, so the component renders empty
                    // until its state becomes valid.
                    renderFragment(builder);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{ComponentType} rendering failed: {ErrorMessage}", component.GetType().Name, ex.Message);
            }
        }));
    }

    // Validates the component using DataAnnotations
    public static bool IsSafeToRender(this ComponentBase component)
    {
        if (component == null)
        {
            throw new ArgumentNullException("component");
        }

        var type = component.GetType();
        try
        {
            // Run DataAnnotations validation against the component
            var results = new List<ValidationResult>();      
            // Passing true validates all properties, not just Required ones, so range and length
            // attributes also block rendering.
            var valid = Validator.TryValidateObject(component, new ValidationContext(component), results, true);

            // Log a message for each member that failed validation
            if (!valid)
            {
                foreach(var validationResult in results)
                {
                    foreach(var member in validationResult.MemberNames)
                        _logger.Verbose("Pre-rendering validation for {ComponentType}.{Property} failed: {Message}.", type.Name, member, validationResult.ErrorMessage);
                }
            }

            return valid;
        }
        catch (Exception ex)
        {
            // Any exception thrown by a validator counts as invalid. Rendering is skipped, and the
            // failure is logged only at Verbose level.
            _logger.Verbose(ex, "Pre-rendering validation for {ComponentType} failed with exception {Message}.", type.Name, ex.Message);
            // If validation process itself fails, consider it unsafe to render
            return false;
        }
    }
}
