// Replacement for the Blazored.FluentValidation package, which no registry here serves: the
// component that runs a FluentValidation validator from DI (when one is registered for the form's
// model) inside an EditForm and puts its errors into the form's validation messages.
using FluentValidation;
using FluentValidation.Internal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation
{
    public class FluentValidationValidator : ComponentBase
    {
        private ValidationMessageStore _messages;
        private Action<ValidationStrategy<object>> _options;

        [CascadingParameter]
        private EditContext CurrentEditContext { get; set; }

        [Inject]
        private IServiceProvider ServiceProvider { get; set; }

        public bool Validate(Action<ValidationStrategy<object>> options = null)
        {
            _options = options;
            try
            {
                return CurrentEditContext.Validate();
            }
            finally
            {
                _options = null;
            }
        }

        protected override void OnInitialized()
        {
            _messages = new ValidationMessageStore(CurrentEditContext);
            CurrentEditContext.OnValidationRequested += (sender, args) =>
            {
                _messages.Clear();
                AddErrors(ValidateModel(_options), null);
                CurrentEditContext.NotifyValidationStateChanged();
            };
            CurrentEditContext.OnFieldChanged += (sender, args) =>
            {
                _messages.Clear(args.FieldIdentifier);
                AddErrors(ValidateModel(strategy => strategy.IncludeProperties(args.FieldIdentifier.FieldName)), args.FieldIdentifier.FieldName);
                CurrentEditContext.NotifyValidationStateChanged();
            };
        }

        private IEnumerable<global::FluentValidation.Results.ValidationFailure> ValidateModel(Action<ValidationStrategy<object>> options)
        {
            var model = CurrentEditContext.Model;
            // Looks for a validator only in DI, and with none registered the form shows no errors.
            // The library, unless assembly scanning is disabled, would then search the loaded
            // assemblies for one.
            var validator = ServiceProvider.GetService(typeof(IValidator<>).MakeGenericType(model.GetType())) as IValidator;
            if (validator == null)
            {
                return Enumerable.Empty<global::FluentValidation.Results.ValidationFailure>();
            }
            var context = ValidationContext<object>.CreateWithOptions(model, options ?? (_ => { }));
            return validator.Validate(context).Errors;
        }

        private void AddErrors(IEnumerable<global::FluentValidation.Results.ValidationFailure> errors, string onlyField)
        {
            foreach (var error in errors.Where(e => onlyField == null || e.PropertyName == onlyField))
            {
                _messages.Add(CurrentEditContext.Field(error.PropertyName), error.ErrorMessage);
            }
        }
    }
}
