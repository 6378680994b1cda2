/*
 * Renders a password-reset request page on the form layout: the user enters either a username or
 * an e-mail address, and a valid submit sends both values to
 * IUserOperations.RequestPasswordResetAsync. The returned gRPC Status decides the next render. A
 * non-OK code shows its Detail in a warning alert and plays the layout's error animation. OK swaps
 * the inputs for a check-your-mail message and the submit button for a Continue button. The page
 * is built by hand with RenderTreeBuilder, and the nested Form class keeps the two inputs mutually
 * exclusive, so at most one identifier is non-null when sent.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Grpc.Core;
using QuaroZo.Client.AppServices;
using QuaroZo.Client.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace QuaroZo.Client.Pages.Auth
{
    [Layout(typeof(ClientRender_FormLayout))]
    [Route("/forgot-password")]
    public class ForgotPasswordPage : ComponentBase
    {
        /// <summary>
        /// Raw SVG path markup handed to the Back button's StartIcon, the same string form as the
        /// Icons.Material constants used on the other buttons.
        /// </summary>
        private const string BackIcon = "<path d=\"M14 7l-5 5 5 5V7z\"/><path d=\"M24 0v24H0V0h24z\" fill=\"none\"/>";

        /// <summary>
        /// The cascaded layout is used only to play its error animation, and every call goes
        /// through ?. so the page still renders and submits when no layout cascades it.
        /// </summary>
        [CascadingParameter]
        public ClientRender_FormLayout Layout { get; set; }

        [Inject]
        NavigationManager Navigation { get; set; }

        [Inject]
        IUserOperations UserOperations { get; set; }

        /// <summary>
        /// Single model instance bound to the EditForm for the page's lifetime, so typed values
        /// survive re-renders and failed submits.
        /// </summary>
        readonly Form form = new Form();

        /// <summary>
        /// True while the reset request is awaited; it disables the submit button and replaces its
        /// label with a spinner.
        /// </summary>
        bool loading = false;

        private string? redirectOnAuthenticated { get; set; }
        /// <summary>
        /// Detail text of the last failed request. Non-null makes BuildFormContent render a warning
        /// alert, and each submit clears it first.
        /// </summary>
        string? serverErrorMessage;
        /// <summary>
        /// Set when a request returns OK and never reset in this class, so the page stays in its
        /// success state until the user navigates away.
        /// </summary>
        bool formSubmitSuccess = false;

        /// <summary>
        /// Called by EditForm when DataAnnotations validation fails; the request is not sent and
        /// only the layout animation plays.
        /// </summary>
        void OnInvalidSubmit(EditContext c)
        {
            this.Layout?.TriggerErrorAnimation();
        }

        async Task OnValidSubmit(EditContext c)
        {
            this.loading = true;
            // Clearing the old error before awaiting keeps a stale alert from showing during a
            // retry.
            this.serverErrorMessage = null;

            // Both fields are passed; because each Form setter nulls the other field, at most one
            // of them carries a value.
            Status rpcStatus = await this.UserOperations.RequestPasswordResetAsync(form.Username, form.Email);

            // Any code other than OK counts as failure, and its Detail becomes the alert text.
            if (rpcStatus.StatusCode != StatusCode.OK)
            {
                this.Layout?.TriggerErrorAnimation();
                this.serverErrorMessage = rpcStatus.Detail;
            }

            // Loading is lowered on both the failure and success paths before the final render.
            this.loading = false;
            
            if (rpcStatus.StatusCode == StatusCode.OK)
            {
                this.formSubmitSuccess = true;
            }
            
            // Explicit render request so the updated loading, error and success flags are shown.
            this.StateHasChanged();
        }

        void OnLoginClick()
        {
            // Relative URI resolved against the app's base address; the two false arguments mean
            // no forced full page load and no history replacement.
            Navigation.NavigateTo("login", false, false);
        }

        void OnContinueClick()
        {
            // Offered only after a successful request; it uses the same client-side navigation as
            // OnLoginClick.
            Navigation.NavigateTo("recover", false, false);
        }

        /// <summary>
        /// Builder sequence numbers are fixed per source position and must stay unique within each
        /// method so Blazor's diff can match frames between renders. New calls need new numbers
        /// rather than renumbering existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
                title.AddContent(2, "Account Password Reset | IXVOVEL for Board Games")));
            builder.CloseComponent();

            builder.OpenComponent<EditForm>(3);
            builder.AddAttribute(4, "Model", form);
            builder.AddAttribute(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder.AddAttribute(6, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmit));
            // The EditContext argument is ignored; the lambda returns the BuildFormContent method
            // group, which is itself a RenderFragment, so the form content is rebuilt on every
            // render.
            builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds everything inside the EditForm: the validator, headings, optional server error,
        /// then either the inputs or the success text, and the button row. It runs in its own
        /// fragment, so its sequence numbers start at 10.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // Without this component the StringLength and EmailAddress attributes on Form are not
            // checked and OnInvalidSubmit would not fire.
            builder.OpenComponent<DataAnnotationsValidator>(10);
            builder.CloseComponent();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex flex-column mt-2 mb-6");

            builder.OpenComponent<MudText>(13);
            builder.AddAttribute(14, "Typo", Typo.h2);
            builder.AddAttribute(15, "Align", Align.Center);
            builder.AddAttribute(16, "Class", "mb-2");
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Recover")));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(19);
            builder.AddAttribute(20, "Typo", Typo.subtitle1);
            builder.AddAttribute(21, "Align", Align.Center);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(text =>
                text.AddMarkupContent(23, "Happens to the best of us 🤷\u200D♂\uFE0F")));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(24);
            builder.AddAttribute(25, "Typo", Typo.subtitle1);
            builder.AddAttribute(26, "Align", Align.Center);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
                text.AddContent(28, "Request a password reset to your mail.")));
            builder.CloseComponent();

            builder.CloseElement();

            // Shown only after a failed request.
            if (serverErrorMessage != null)
            {
                builder.OpenComponent<MudAlert>(29);
                builder.AddAttribute(30, "Severity", Severity.Warning);
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(alert => alert.AddContent(32, serverErrorMessage)));
                builder.CloseComponent();
            }

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "d-flex flex-column");

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "d-flex flex-column p-4 mt-4 mb-4");

            // After success the inputs are replaced by confirmation text, and the submit button is
            // replaced as well, so the form cannot be posted again from this state.
            if (formSubmitSuccess)
            {
                builder.OpenComponent<MudText>(37);
                builder.AddAttribute(38, "Typo", Typo.h5);
                builder.AddAttribute(39, "Align", Align.Center);
                builder.AddAttribute(40, "ChildContent", (RenderFragment)(text =>
                    text.AddMarkupContent(41, "Check your e-mail 📫")));
                builder.CloseComponent();

                builder.OpenComponent<MudText>(42);
                builder.AddAttribute(43, "Typo", Typo.body1);
                builder.AddAttribute(44, "Align", Align.Center);
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(text =>
                    text.AddMarkupContent(46,
                        "You will receive a message shortly if the account could be found.\n" +
                        "Please give it a a few minutes and check your spam folder.")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudTextField<string>>(47);
                builder.AddAttribute(48, "Label", "Username");
                // Outlined while the e-mail is blank and Filled once an e-mail is present; the
                // e-mail field below mirrors this on the username.
                builder.AddAttribute(49, "Variant",
                    string.IsNullOrWhiteSpace(form.Email)
                        ? Variant.Outlined
                        : Variant.Filled);
                builder.AddAttribute(50, "InputType", InputType.Text);
                builder.AddAttribute(51, "Class", "mt-2");
                // For ties validation messages to Form.Username, so the StringLength error appears
                // under this field.
                builder.AddAttribute(52, "For", (Expression<Func<string>>)(() => form.Username));
                builder.AddAttribute(53, "Value", form.Username);
                // Hand-written two-way binding; this setter may null the e-mail, and the
                // callback's re-render then shows the e-mail box empty.
                builder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<string>(this, value => form.Username = value));
                builder.CloseComponent();

                builder.AddMarkupContent(55, "<div class=\"my-2\" style=\"text-align: center;\"><i>- or - </i></div>");

                builder.OpenComponent<MudTextField<string>>(56);
                builder.AddAttribute(57, "Label", "E-mail");
                builder.AddAttribute(58, "Variant",
                    string.IsNullOrWhiteSpace(form.Username)
                        ? Variant.Outlined
                        : Variant.Filled);
                builder.AddAttribute(59, "InputType", InputType.Text);
                builder.AddAttribute(60, "Class", "mt-2");
                builder.AddAttribute(61, "For", (Expression<Func<string>>)(() => form.Email));
                builder.AddAttribute(62, "Value", form.Email);
                // Setting a non-blank e-mail nulls the username: typing a username and then an
                // e-mail leaves only the e-mail to be sent.
                builder.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => form.Email = value));
                builder.CloseComponent();
            }

            builder.CloseElement();

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "d-flex flex-column justify-center align-center mt-6 mb-4");
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "d-flex flex-row align-center");

            builder.OpenComponent<MudButton>(68);
            // ButtonType.Button keeps Back from submitting the EditForm it sits inside.
            builder.AddAttribute(69, "ButtonType", ButtonType.Button);
            builder.AddAttribute(70, "Variant", Variant.Filled);
            builder.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLoginClick));
            builder.AddAttribute(72, "Color", Color.Secondary);
            builder.AddAttribute(73, "Class", "mr-2");
            builder.AddAttribute(74, "StartIcon", BackIcon);
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(76, "Back")));
            builder.CloseComponent();

            // On success a Continue button that navigates replaces the submit button.
            if (formSubmitSuccess)
            {
                builder.OpenComponent<MudButton>(77);
                builder.AddAttribute(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnContinueClick));
                builder.AddAttribute(79, "Variant", Variant.Filled);
                builder.AddAttribute(80, "EndIcon", Icons.Material.Filled.Send);
                builder.AddAttribute(81, "Color", Color.Primary);
                builder.AddAttribute(82, "Class", "ml-2");
                builder.AddAttribute(83, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(84, "<div>Continue</div>")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudButton>(85);
                builder.AddAttribute(86, "ButtonType", ButtonType.Submit);
                builder.AddAttribute(87, "Variant", Variant.Filled);
                builder.AddAttribute(88, "EndIcon", Icons.Material.Filled.Send);
                builder.AddAttribute(89, "Color", Color.Primary);
                builder.AddAttribute(90, "Class", "ml-2");
                // Disabled while loading so a second click cannot start a parallel request.
                builder.AddAttribute(91, "Disabled", loading);
                builder.AddAttribute(92, "ChildContent", (RenderFragment)(button =>
                {
                    if (loading)
                    {
                        button.OpenComponent<MudProgressCircular>(93);
                        button.AddAttribute(94, "Color", Color.Primary);
                        button.AddAttribute(95, "Size", Size.Small);
                        button.AddAttribute(96, "Indeterminate", true);
                        button.CloseComponent();
                    }
                    else
                    {
                        button.AddMarkupContent(97, "<div>Reset Password</div>");
                    }
                }));
                builder.CloseComponent();
            }

            // These close the button row and its centring wrapper; the last CloseElement closes
            // the container opened at sequence 33.
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }


        /// <summary>
        /// Model holding at most one identifier: a non-blank value in either property clears the
        /// other, and blank or whitespace input is stored as null. Example: Username "alice", then
        /// a non-blank Email gives Username null; clearing the e-mail afterwards leaves both null.
        /// </summary>
        internal class Form
        {
            public string? _username;
            
            private string? _email;

            /// <summary>
            /// The length rule runs on the stored value, so whitespace-only input has already been
            /// turned into null by the setter.
            /// </summary>
            [StringLength(64, ErrorMessage = "Username length must be between 4 and 64 characters long.", MinimumLength = 4)]
            public string Username
            {
                get => _username;
                set
                {
                    // Blank or whitespace input becomes null and leaves the e-mail untouched.
                    if (String.IsNullOrWhiteSpace(value))
                    {
                        _username = null;
                        return;
                    }
                    
                    _username = value;
                    _email = null;
                }
            }

            [EmailAddress]
            public string Email
            {
                get => _email;
                set
                {
                    // Same normalisation as Username: blank becomes null without touching the
                    // username.
                    if (String.IsNullOrWhiteSpace(value))
                    {
                        _email = null;
                        return;
                    }
                    
                    _email = value;
                    _username = null;
                }
            }
        }
    }
}
