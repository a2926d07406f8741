/*
 * Builds the main screen entirely in code: a master menu page and a detail page wrapped in a
 * NavigationPage. Menu rows hold actions that, when tapped, look up the page's BindingContext as a
 * MainPageModel and run the matching command. Detail controls bind by property name (Username,
 * CallForwarding, ParallelCall, Connected, PendingChanges and several commands) against the
 * binding context, so they update once a model is assigned after construction. Connected acts as
 * three states: null shows the synchronizing text with a spinner, false shows the failure text,
 * and true hides both.
 */
namespace FmcApp.Pages
{
    using FmcApp.PageModels;
    using PageModels.Contacts;
    using Shared.Pages;
    using Shared.Utils;
    using Shared.Views;
    using System;
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Implements the FMC App main page
    /// </summary>
    internal class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainPage"/> class
        /// </summary>
        public MainPage()
        {
            // Master and Detail are built once here; their bindings resolve later against whatever
            // BindingContext the page receives.
            this.Master = this.CreateMenuPage();

            this.Detail = this.CreateDetailPage();
        }

        /// <summary>
        /// Creates the menu page
        /// </summary>
        /// <returns></returns>
        private Page CreateMenuPage()
        {
            var menuPage = new MenuPage();

            var menu = menuPage.ItemListView;

            // Array order is the on-screen menu order. Each lambda only reads BindingContext when
            // tapped, so a model assigned after construction is still used.
            menu.ItemsSource = new MenuItem[]
            {
                new MenuItem(Translations.MenuCallForwarding, () => this.CallForwardingCommand()),
                new MenuItem(Translations.MenuSynchronize, () => this.SynchronizeCommand()),
                new MenuItem(Translations.GeneralLogout, () => this.LogoutCommand()),
                new MenuItem(Translations.MenuResetApp, () => this.ResetAppCommand()),
                new MenuItem(Translations.AppInfoTitle, () => this.AppInfoCommand())
            };

            // Each cell's binding context is its MenuItem, so the "Title" path reads
            // MenuItem.Title.
            menu.ItemTemplate = new DataTemplate(() =>
            {
                var label = new Label
                {
                    Style = StyleManager.MenuLabelStyle
                };
                label.SetBinding(Label.TextProperty, "Title");

                return ViewUtils.ToCell(label);
            });

            // Selection is cleared at once so a row does not stay highlighted; the action runs
            // from ItemTapped instead of ItemSelected.
            menu.ItemSelected += (s, a) => menu.SelectedItem = null;
            menu.ItemTapped += (s, a) =>
            {
                // The cast relies on ItemsSource holding only MenuItem instances, as set above.
                var item = (MenuItem)a.Item;
                item.ExecuteCommand();

                // Closes the slide-out menu after the action has run.
                this.IsPresented = false;
            };

            return menuPage;
        }

        /// <summary>
        /// Creates the detail page
        /// </summary>
        /// <returns></returns>
        private Page CreateDetailPage()
        {
            // Shared by both buttons: it extends the theme style, stretches horizontally and
            // removes margins so the WrapLayout spacing alone sets the gaps.
            var buttonStyle = new Style(typeof(Button))
            {
                BasedOn = StyleManager.ThemeButtonStyle,
                Setters =
                {
                    new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter{ Property = View.MarginProperty, Value = new Thickness(0) }
                }
            };

            var contactsButton = new Button
            {
                Text = Translations.MainSystemContacts,
                Style = buttonStyle
            };
            // No Source is given, so "SystemContactsCommand" is looked up on the binding context;
            // the contacts button below works the same way.
            contactsButton.SetBinding(Button.CommandProperty, new Binding("SystemContactsCommand", BindingMode.OneWay));

            var addressBookButton = new Button
            {
                Text = Translations.MainPhoneContacts,
                Style = buttonStyle
            };
            addressBookButton.SetBinding(Button.CommandProperty, new Binding("PhoneContactsCommand", BindingMode.OneWay));

            var buttonsLayout = new WrapLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 20,
                RowSpacing = 20,
                Margin = StyleManager.ContentTopMargin,
                Children = { contactsButton, addressBookButton }
            };

            var dialImage = new Image
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 28),
                Source = "dial_icon",             
                BackgroundColor = Color.Transparent,
                WidthRequest = 60,
                HeightRequest = 60
            };

            // Image has no Command property, so a tap gesture carries the "DialCommand" binding.
            var dialGesture = new TapGestureRecognizer();
            dialGesture.SetBinding(TapGestureRecognizer.CommandProperty, "DialCommand");

            dialImage.GestureRecognizers.Add(dialGesture);

            var username = new Label();
            // The converter builds two spans: the MainStatusUser text formatted with an empty
            // argument as the prefix, and the user name in the accent colour. Null or whitespace
            // names show GeneralUnknown.
            username.SetBinding(Label.FormattedTextProperty, new Binding
            {
                Path = "Username",
                Mode = BindingMode.OneWay,
                Converter = new ValueConverter<string, FormattedString>(v => new FormattedString
                {
                    Spans =
                     {
                         new Span { Text = string.Format(Translations.MainStatusUser, "") },
                         new Span { Text = v.ReplaceNullOrWhitespace(Translations.GeneralUnknown), ForegroundColor = StyleManager.AccentTextColor }
                     }
                })
            });

            var callForwardingLabel = new Label
            {
                Margin = StyleManager.ContentTopMargin
            };
            // The MultiBindingSource is given this page and two bindings. The converter receives
            // "Values" as an array in binding order: v[0] is cast to bool?, so null counts as
            // disabled, and v[1] is the number.
            callForwardingLabel.SetBinding(Label.FormattedTextProperty, new Binding
            {
                Path = "Values",
                Mode = BindingMode.OneWay,
                Source = new MultiBindingSource(this, new[]
                {
                    new Binding("CallForwarding", BindingMode.OneWay),
                    new Binding("CallForwardingNumber", BindingMode.OneWay)
                }),
                Converter = new ValueConverter<object[], FormattedString>(v => GetStatusMessage(
                    Translations.MainStatusCallForwarding,
                    (bool?)v[0] == true,
                    (string)v[1]))
            });

            // Same pattern as call forwarding, reading ParallelCall and ParallelCallNumber.
            var parallelCallLabel = new Label
            {
                Margin = StyleManager.ContentTopMargin
            };
            parallelCallLabel.SetBinding(Label.FormattedTextProperty, new Binding
            {
                Path = "Values",
                Mode = BindingMode.OneWay,
                Source = new MultiBindingSource(this, new[]
                {
                    new Binding("ParallelCall", BindingMode.OneWay),
                    new Binding("ParallelCallNumber", BindingMode.OneWay)
                }),
                Converter = new ValueConverter<object[], FormattedString>(v => GetStatusMessage(
                    Translations.MainStatusParallelCall,
                    (bool?)v[0] == true,
                    (string)v[1]))
            });

            var statusLabel = new Label
            {
                Text = Translations.MainStatusSynchronizing,
                Margin = StyleManager.ContentTopMargin
            };
            // Visible only while Connected is null; the spinner below uses the same rule so both
            // appear together.
            statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = "Connected",
                Mode = BindingMode.OneWay,
                Converter = new ValueConverter<bool?, bool>(v => v == null)
            });

            // Fixed spinner size and top margin keep it in line with the status text in the
            // horizontal row.
            const double activityIndicatorSize = 30;
            const double activityIndicatorMargin = 20;

            var activityIndicator = new ActivityIndicator
            {
                Margin = new Thickness(0, activityIndicatorMargin, 0, 0),
                IsRunning = true,
                HeightRequest = activityIndicatorSize,
                WidthRequest = activityIndicatorSize
            };
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = "Connected",
                Mode = BindingMode.OneWay,
                Converter = new ValueConverter<bool?, bool>(v => v == null)
            });

            var connectionFailedLabel = new Label
            {
                Text = Translations.MainStatusConnectionFailed,
                Margin = StyleManager.ContentTopMargin,
                TextColor = StyleManager.ErrorTextColor
            };
            // Shown only when Connected is exactly false; null (still synchronizing) and true both
            // hide it.
            connectionFailedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = "Connected",
                Mode = BindingMode.OneWay,
                Converter = new ValueConverter<bool?, bool>(v => v == false)
            });

            var pendingChangesLabel = new Label
            {
                Text = Translations.MainStatusPendingChanges,
                Margin = StyleManager.ContentTopMargin,
                TextColor = StyleManager.ErrorTextColor
            };
            // No converter is used, so PendingChanges must be a bool for IsVisible to take it.
            pendingChangesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = "PendingChanges",
                Mode = BindingMode.OneWay
            });

            // Children stack top to bottom in this order. The last inner layout uses EndAndExpand,
            // which pushes the dial icon to the bottom of the page.
            var contentPage = new ContentPage
            {
                Title = Translations.AppTitleFull,
                Content = new StackLayout
                {
                    Padding = StyleManager.PagePadding,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        username,
                        buttonsLayout,
                        callForwardingLabel,
                        parallelCallLabel,
                        new StackLayout
                        {
                            Spacing = 10,
                            Orientation = StackOrientation.Horizontal,
                            Children = { statusLabel, activityIndicator }
                        },
                        connectionFailedLabel,
                        pendingChangesLabel,
                        new StackLayout
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            Children = { dialImage }
                        }
                    }
                }
            };

            // The NavigationPage wrapper gives the detail a navigation bar that shows the content
            // page's Title.
            return new NavigationPage(contentPage);
        }

        /// <summary>
        /// Creates a status message
        /// </summary>
        /// <param name="message">The status message</param>
        /// <param name="enabled">A flag if the status is enabled or not</param>
        /// <param name="number">The target number</param>
        /// <returns></returns>
        private static FormattedString GetStatusMessage(string message, bool enabled, string number)
        {
            // Formats with "{0}" as argument 0 and "" as argument 1, then splits on "{0}" to get
            // the text before and after the first placeholder. For a message "Forwarding {0} to
            // {1}", the parts are "Forwarding " and " to ". The message must contain {0}, or
            // messageParts[1] does not exist when enabled.
            var messageParts = string.Format(message, "{0}", "").Split("{0}");
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = messageParts[0] });
            // The enabled or disabled word comes from TranslationUtils, is lowercased and is shown
            // in the accent colour.
            formattedString.Spans.Add(new Span { Text = TranslationUtils.GetEnabled(enabled).ToLower(), ForegroundColor = StyleManager.AccentTextColor });
            // When disabled, the output stops after the state word, for example "Forwarding
            // disabled". When enabled, it continues with the trailing text and the number, for
            // example "Forwarding enabled to 123".
            if (enabled)
            {
                formattedString.Spans.Add(new Span { Text = messageParts[1] });
                formattedString.Spans.Add(new Span { Text = number, ForegroundColor = StyleManager.AccentTextColor });
            }

            return formattedString;
        }

        #region MenuItem

        /// <summary>
        /// Provides an abstraction of a menu item
        /// </summary>
        private class MenuItem
        {
            /// <summary>
            /// Action given to the constructor; ExecuteCommand runs it when the row is tapped.
            /// </summary>
            private readonly Action m_command;

            /// <summary>
            /// Gets the menu item title
            /// </summary>
            public string Title { get; }

            public void ExecuteCommand()
            {
                m_command.Invoke();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MenuItem"/> class
            /// </summary>
            /// <param name="title">The menu item title</param>
            public MenuItem(string title, Action command)
            {
                this.Title = title;
                m_command = command;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing if the binding context is not a MainPageModel or the command is null; the
        /// TryExecute result is discarded. The four handlers below follow the same pattern with
        /// other commands.
        /// </summary>
        private void CallForwardingCommand()
        {
            if ((this.BindingContext as MainPageModel)?.CallForwardingCommand is ICommand command)
            {
                _ = command.TryExecute();
            }
        }
        /// <summary>
        /// Runs the model's SynchronizeCommand, if present.
        /// </summary>
        private void SynchronizeCommand()
        {
            if ((this.BindingContext as MainPageModel)?.SynchronizeCommand is ICommand command)
            {
                _ = command.TryExecute();
            }
        }
        /// <summary>
        /// Runs the model's LogoutCommand, if present.
        /// </summary>
        private void LogoutCommand()
        {
            if ((this.BindingContext as MainPageModel)?.LogoutCommand is ICommand command)
            {
                _ = command.TryExecute();
            }
        }
        /// <summary>
        /// Runs the model's ResetAppCommand, if present.
        /// </summary>
        private void ResetAppCommand()
        {
            if ((this.BindingContext as MainPageModel)?.ResetAppCommand is ICommand command)
            {
                _ = command.TryExecute();
            }
        }
        /// <summary>
        /// Runs the model's AppInfoCommand, if present.
        /// </summary>
        private void AppInfoCommand()
        {
            if ((this.BindingContext as MainPageModel)?.AppInfoCommand is ICommand command)
            {
                _ = command.TryExecute();
            }
        }

    }
}
