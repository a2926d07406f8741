/*
 * Holds the app's shared theme values (fonts, sizes, spacing, colors) and the Xamarin.Forms styles
 * and templates built from them, all as static read-only properties. The simple values come from
 * static property initializers, which run in declaration order before the static constructor body.
 * The constructor then builds styles that read those values and chain to each other through
 * BasedOn, so each base style is created before the styles derived from it. Results are exposed
 * two ways: as named properties for explicit use, and in DefaultStyles, a lookup keyed by the type
 * each style targets.
 */
using System;
using System.Collections.Generic;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Views
{
    /// <summary>
    /// Every member is static and getter-only, so all values are fixed once the type has
    /// initialized.
    /// </summary>
    public class StyleManager
    {
        /// <summary>
        /// The comparison is ordinal and case-sensitive against the platform name Xamarin.Forms
        /// reports, and it is evaluated once. Later initializers such as CustomCellHeight and
        /// ButtonFontSize read it, so it must stay declared above them.
        /// </summary>
        public static bool IsIOS { get; } = string.Equals(Device.RuntimePlatform, "iOS");

        /// <summary>
        /// Expression-bodied, so it is recomputed on each read rather than stored. iOS takes a bare
        /// font name; other platforms take a value that starts with the bundled font file name.
        /// </summary>
        public static string ThemeFontFamily =>
            IsIOS
                ? "OpenSans-Regular"
                : "OpenSans-Regular.ttf#Open Sans#";

        /// <summary>
        /// Same iOS value as ThemeFontFamily; the non-iOS value is only the file name, with no text
        /// after it.
        /// </summary>
        public static string ThemeTitleFontFamily =>
            IsIOS
                ? "OpenSans-Regular"
                : "OpenSans-Regular.ttf";

        /// <summary>
        /// An alias for ThemeFontFamily, so list text follows any change to the theme font.
        /// </summary>
        public static string ListTextFontFamily => ThemeFontFamily;

        /// <summary>
        /// FromRgb with int arguments takes components on a 0–255 scale. Used for header text and
        /// both separator styles.
        /// </summary>
        public static Color SectionTextColor { get; } = Color.FromRgb(1, 116, 173);

        /// <summary>
        /// 60 on iOS, 55 elsewhere. It feeds both the cell minimum height and the list RowHeight,
        /// which keeps rows and cells the same height.
        /// </summary>
        public static int CustomCellHeight { get; } = IsIOS ? 60 : 55;

        public static int VerticalStackLayoutSpacing { get; } = 10;

        public static Size MenuItemImageSize { get; } = new Size(24, 24);

        /// <summary>
        /// Title and toolbar sizes are declared here; the styles built below do not read them.
        /// </summary>
        public static double TitleFontSize { get; } = 19;

        public static double ToolbarItemFontSize { get; } = 17;

        /// <summary>
        /// Used for label, cell title and cell value text.
        /// </summary>
        public static double LabelFontSize { get; } = 17;

        /// <summary>
        /// Used for cell subtitles and for section header labels.
        /// </summary>
        public static double SubtitleFontSize { get; } = 13;

        /// <summary>
        /// 16 on iOS, 14 elsewhere; read by ThemeButtonStyle.
        /// </summary>
        public static double ButtonFontSize { get; } = IsIOS ? 16 : 14;

        /// <summary>
        /// Thickness order is left, top, right, bottom: 30, 24, 30, 0. FullPageListViewStyle reads
        /// Top (24) and Bottom (0) as its spacer heights, and MenuLabelStyle reads Left (30) as its
        /// left margin.
        /// </summary>
        public static Thickness PagePadding { get; } = new Thickness(30, 24, 30, 0);

        /// <summary>
        /// Must stay below PagePadding, because static initializers run in text order; placed above
        /// it, this would read a default, all-zero Thickness.
        /// </summary>
        public static Thickness PageHorizontalPadding { get; } = PagePadding.ToHorizontal();

        /// <summary>
        /// Only the top edge is set (24); HeaderLabelStyle uses it as its margin.
        /// </summary>
        public static Thickness ContentTopMargin { get; } = new Thickness(0, 24, 0, 0);

        /// <summary>
        /// The two-argument constructor is (horizontal, vertical), giving 0 left and right and 24
        /// top and bottom.
        /// </summary>
        public static Thickness ContentVerticalMargin { get; } = new Thickness(0, 24);

        public static Thickness ContentBottomMargin { get; } = new Thickness(0, 0, 0, 24);

        /// <summary>
        /// Has no initializer. It is assigned once in the static constructor, after every value it
        /// reads has been set.
        /// </summary>
        public static IReadOnlyDictionary<Type, Style> DefaultStyles { get; }

        
        #region Colors

        /// <summary>
        /// FromRgb with int components on a 0–255 scale. Used by buttons, the navigation bar,
        /// switches, sliders, list separators and cell values.
        /// </summary>
        public static Color ThemeColor { get; } = Color.FromRgb(0, 136, 198);

        public static Color PageBackgroundColor { get; } = Color.White;

        public static Color ContentBackgroundColor { get; } = Color.White;

        /// <summary>
        /// Copies ThemeColor when initialized, so it depends on ThemeColor being declared above it.
        /// </summary>
        public static Color AccentTextColor { get; } = ThemeColor;

        public static Color ErrorTextColor { get; } = Color.Red;

        /// <summary>
        /// The default text color for labels and for cell titles and subtitles.
        /// </summary>
        public static Color TextColor { get; } = Color.FromRgb(85, 85, 85);
        #endregion

        #region Styles
        /// <summary>
        /// Assigned at the end of the static constructor. It is based on the default label style,
        /// so it inherits its color, size, font and transparent background.
        /// </summary>
        public static Style MenuLabelStyle { get; }

        public static Style HeaderLabelStyle { get; }

        public static Style ThemeButtonStyle { get; }

        public static Style ThemeCommitButtonStyle { get; }

        /// <summary>
        /// A half-height variant of the separator style kept in DefaultStyles.
        /// </summary>
        public static Style ThinSeperatorStyle { get; }

        public static Style RightArrowImageStyle { get; }

        public static Style MoreImageStyle { get; }

        public static Style EditImageStyle { get; }

        public static Style RemoveImageStyle { get; }

        /// <summary>
        /// Adds spacer header and footer templates on top of the default list style.
        /// </summary>
        public static Style FullPageListViewStyle { get; }

        /// <summary>
        /// Builds a section header: a label showing its binding context, with a separator under it.
        /// </summary>
        public static DataTemplate HeaderTemplate { get; }
        #endregion


        #region Constructor
        /// <summary>
        /// Runs once, after all property initializers, so every value read here is already set.
        /// Locals must be built before anything that names them: baseCellViewStyle before
        /// labelCellViewStyle, listViewStyle before FullPageListViewStyle, labelStyle before
        /// MenuLabelStyle, baseImageStyle before the four icon styles, and ThemeButtonStyle before
        /// ThemeCommitButtonStyle.
        /// </summary>
        static StyleManager()
        {

            // Not added to DefaultStyles; it reaches buttons only through ThemeButtonStyle's
            // BasedOn. Thickness(0, 15) gives 15 above and below and none on the sides.
            var defaultButtonStyle = new Style(typeof (Button))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Button.MarginProperty,
                        Value = new Thickness(0, 15),
                    },
                }
            };

            // ApplyToDerivedTypes lets this style also match subclasses of CellView. It sets the
            // background, the title and subtitle text properties, and a minimum height equal to
            // CustomCellHeight.
            var baseCellViewStyle = new Style(typeof(CellView))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Setter
                    {
                        // The title and subtitle setters below use the same font family and
                        // attributes and differ only in size: LabelFontSize (17) for the title,
                        // SubtitleFontSize (13) for the subtitle.
                        Property = VisualElement.BackgroundColorProperty,
                        Value = ContentBackgroundColor,
                    },
                    
                    new Setter
                    {
                        Property = CellView.TitleColorProperty,
                        Value = TextColor,
                    },
                    new Setter
                    {
                        Property = CellView.TitleFontAttributesProperty,
                        Value = FontAttributes.None,
                    },
                    new Setter
                    {
                        Property = CellView.TitleFontFamilyProperty,
                        Value = ListTextFontFamily,
                    },
                    new Setter
                    {
                        Property = CellView.TitleFontSizeProperty,
                        Value = LabelFontSize,
                    },

                    new Setter
                    {
                        Property = CellView.SubtitleColorProperty,
                        Value = TextColor,
                    },
                    new Setter
                    {
                        Property = CellView.SubtitleFontAttributesProperty,
                        Value = FontAttributes.None,
                    },
                    new Setter
                    {
                        Property = CellView.SubtitleFontFamilyProperty,
                        Value = ListTextFontFamily,
                    },
                    new Setter
                    {
                        Property = CellView.SubtitleFontSizeProperty,
                        Value = SubtitleFontSize,
                    },
                    
                    new Setter
                    {
                        Property = VisualElement.MinimumHeightRequestProperty,
                        Value = CustomCellHeight,
                    }
                }
            };

            // Inherits every cell setter through BasedOn and adds the value text properties. The
            // value is drawn in ThemeColor, unlike the title, which uses TextColor.
            var labelCellViewStyle = new Style(typeof(LabelCellView))
            {
                BasedOn = baseCellViewStyle,
                Setters =
                {
                    new Setter
                    {
                        // The LabelCellView property names these setters use are reused by
                        // SliderCellView through its style's BasedOn.
                        Property = LabelCellView.ValueColorProperty,
                        Value = ThemeColor,
                    },
                    new Setter
                    {
                        Property = LabelCellView.ValueFontAttributesProperty,
                        Value = FontAttributes.None,
                    },
                    new Setter
                    {
                        Property = LabelCellView.ValueFontFamilyProperty,
                        Value = ListTextFontFamily,
                    },
                    new Setter
                    {
                        Property = LabelCellView.ValueFontSizeProperty,
                        Value = LabelFontSize,
                    },
                }
            };

            // A 1-unit line in SectionTextColor. Setting both HeightRequest and
            // MinimumHeightRequest to 1 keeps layout from shrinking it below that height; the
            // values are doubles, matching the property type.
            var seperatorStyle = new Style(typeof(Seperator))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = SectionTextColor,
                    },
                    new Setter
                    {
                        Property = VisualElement.HeightRequestProperty,
                        Value = 1d,
                    },
                    new Setter
                    {
                        Property = VisualElement.MinimumHeightRequestProperty,
                        Value = 1d,
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Center,
                    }, 
                }
            };

            // With ApplyToDerivedTypes this matches any Page subclass, and the NavigationPage
            // style builds on it.
            var basePageStyle = new Style(typeof(Page))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Setter
                    {
                        // Pages and content both use white, so list and page backgrounds match.
                        Property = VisualElement.BackgroundColorProperty,
                        Value = PageBackgroundColor
                    }
                }
            };

            // The default label style: TextColor, LabelFontSize, the theme font, start alignment
            // and a transparent background. MenuLabelStyle builds on it, but HeaderLabelStyle does
            // not.
            var labelStyle = new Style(typeof (Label))
            {
                Setters =
                {
                    new Setter
                    {
                        // HeaderLabelStyle sets its own font, size, color and margin and is not
                        // based on this style.
                        Property = Label.TextColorProperty,
                        Value = TextColor,
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = LabelFontSize,
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty,
                        Value = LayoutOptions.Start,
                    },
                    new Setter
                    {
                        Property = Label.FontFamilyProperty,
                        Value = ThemeFontFamily
                    },
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = Color.Transparent
                    }
                }
            };

            // The shared image base: aspect-fit scaling, centered on both axes. Each icon style
            // below builds on it and sets only a source.
            var baseImageStyle = new Style(typeof (Image))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Image.AspectProperty,
                        Value = Aspect.AspectFit,
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Center,
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty,
                        Value = LayoutOptions.Center,
                    }
                }
            };

            // The default list style. The white background and ThemeColor separators match the
            // cell styles, and RowHeight equals the cell minimum height.
            var listViewStyle = new Style(typeof (ListView))
            {
                Setters =
                {
                    new Setter
                    {
                        // Footer is set to a non-null empty string because ListView uses
                        // FooterTemplate only when a Footer value exists. The template then
                        // renders a plain Label, whose binding context is that empty string.
                        Property = VisualElement.BackgroundColorProperty,
                        Value = ContentBackgroundColor,
                    },
                    new Setter
                    {
                        Property = ListView.SeparatorColorProperty,
                        Value = ThemeColor,
                    },
                    new Setter
                    {
                        Property = Xamarin.Forms.ListView.RowHeightProperty,
                        Value = CustomCellHeight,
                    },
                    new Setter
                    {
                        Property = ListView.FooterProperty,
                        Value = string.Empty,
                    },
                    new Setter
                    {
                        Property = ListView.FooterTemplateProperty,
                        Value = new DataTemplate(() => new Label()),
                    },
                }
            };


            // Each key matches its style's TargetType. Some values are local styles that are also
            // used as BasedOn parents, and some are built inline and exist only in this map.
            DefaultStyles = new Dictionary<Type, Style>
            {
                [typeof(ListView)] = listViewStyle,
                [typeof(Seperator)] = seperatorStyle,
                [typeof(ItemsView)] = new Style(typeof(ItemsView))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // The panel factory returns a StackLayout with zero spacing, so items
                            // are placed flush against each other.
                            Property = ItemsView.ItemsPanelTemplateProperty,
                            Value = new DataTemplate(() => new StackLayout
                            {
                                Spacing = 0
                            })
                        },
                    }
                },
                [typeof(CellView)] = baseCellViewStyle,
                [typeof(LabelCellView)] = labelCellViewStyle,
                [typeof(SliderCellView)] = new Style(typeof(SliderCellView))
                {
                    BasedOn = labelCellViewStyle,
                },
                [typeof(SwitchCellView)] = new Style(typeof(SwitchCellView))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // This style has no BasedOn, so it carries only these three title
                            // setters and none of the CellView base setters. Its font is
                            // ThemeFontFamily rather than ListTextFontFamily.
                            Property = CellView.TitleColorProperty,
                            Value = TextColor,
                        },
                        new Setter
                        {
                            Property = CellView.TitleFontSizeProperty,
                            Value = LabelFontSize,
                        },
                        new Setter
                        {
                            Property = CellView.TitleFontFamilyProperty,
                            Value = ThemeFontFamily,
                        },
                    },
                },
                [typeof(Page)] = basePageStyle,
                [typeof(NavigationPage)] = new Style(typeof(NavigationPage))
                {
                    BasedOn = basePageStyle,
                    Setters =
                    {
                        new Setter
                        {
                            // The navigation bar uses ThemeColor with white bar text, while the
                            // page background comes from basePageStyle.
                            Property = NavigationPage.BarBackgroundColorProperty,
                            Value = ThemeColor
                        },
                        new Setter
                        {
                            Property = NavigationPage.BarTextColorProperty,
                            Value = Color.White
                        },
                    }
                },
                [typeof(StackLayout)] = new Style(typeof(StackLayout))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // Zero spacing by default, so any gap between stack children must come
                            // from margins or an explicit Spacing.
                            Property = StackLayout.SpacingProperty,
                            Value = 0,
                        },
                    }
                },
                [typeof(Label)] = labelStyle,
                [typeof(Entry)] = new Style(typeof(Entry))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // Only the font family is set for entries; their colors and sizes keep
                            // the control defaults.
                            Property = Entry.FontFamilyProperty,
                            Value = ThemeFontFamily
                        },
                    }
                },
                [typeof(Switch)] = new Style(typeof(Switch))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // Switch and Slider accents below all use ThemeColor.
                            Property = Switch.OnColorProperty,
                            Value = ThemeColor
                        },
                    }
                },
                [typeof(Slider)] = new Style(typeof(Slider))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // Thumb, minimum track and maximum track all use ThemeColor, so filled
                            // and unfilled track look the same.
                            Property = Slider.ThumbColorProperty,
                            Value = ThemeColor
                        },
                        new Setter
                        {
                            Property = Slider.MinimumTrackColorProperty,
                            Value = ThemeColor
                        },
                        new Setter
                        {
                            Property = Slider.MaximumTrackColorProperty,
                            Value = ThemeColor
                        },
                    }
                },
                [typeof (Image)] = baseImageStyle,
                [typeof(SettingsView)] = new Style(typeof(SettingsView))
                {
                    ApplyToDerivedTypes = true,
                    Setters =
                    {
                        new Setter
                        {
                            // Padding is derived from PagePadding, with 10 added;
                            // ApplyToDerivedTypes extends it to subclasses of SettingsView.
                            Property = Layout.PaddingProperty,
                            Value = PagePadding.ToHorizontal().Add(0, 10),
                        },
                    }
                },
                [typeof(CustomButton)] = new Style(typeof(CustomButton))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // Replaces the button's visual state groups so that disabling changes
                            // opacity.
                            Property = VisualStateManager.VisualStateGroupsProperty,
                            Value = new VisualStateGroupList
                            {
                                new VisualStateGroup
                                {
                                    // These group and state names must match the names
                                    // Xamarin.Forms' visual state manager uses ("CommonStates",
                                    // "Normal", "Disabled"); with any other spelling, the states
                                    // would never be entered.
                                    Name = "CommonStates",
                                    States =
                                    {
                                        new VisualState
                                        {
                                            Name = "Normal",
                                            Setters =
                                            {
                                                new Setter
                                                {
                                                    // Returns the button to full opacity when it leaves
                                                    // Disabled.
                                                    Property = VisualElement.OpacityProperty,
                                                    Value = 1
                                                },
                                            }
                                        },
                                        new VisualState
                                        {
                                            Name = "Disabled",
                                            Setters =
                                            {
                                                new Setter
                                                {
                                                    // A disabled button is drawn at half opacity.
                                                    Property = VisualElement.OpacityProperty,
                                                    Value = 0.5
                                                },
                                            }
                                        }
                                    }
                                }
                            }
                        },
                    }
                }
            };
            
            // Inherits the default list setters and replaces only the header and footer templates.
            // Each template draws a page-colored BoxView, giving top spacing of PagePadding.Top
            // (24) and bottom spacing of PagePadding.Bottom (0).
            FullPageListViewStyle = new Style(typeof(ListView))
            {
                BasedOn = listViewStyle,
                Setters =
                {
                    new Setter
                    {
                        // The header spacer appears only where a Header value is set. The footer
                        // spacer replaces the inherited Label template and shows because the base
                        // style already sets Footer to an empty string.
                        Property = ListView.HeaderTemplateProperty,
                        Value = new DataTemplate(() => new BoxView
                        {
                            HeightRequest = PagePadding.Top,
                            BackgroundColor = PageBackgroundColor
                        })
                    },
                    new Setter
                    {
                        Property = ListView.FooterTemplateProperty,
                        Value = new DataTemplate(() => new BoxView
                        {
                            HeightRequest = PagePadding.Bottom,
                            BackgroundColor = PageBackgroundColor
                        })
                    },
                }
            };


            // Builds on defaultButtonStyle, so it keeps the 15-unit vertical margin, and adds
            // white text on ThemeColor.
            ThemeButtonStyle = new Style(typeof(Button))
            {
                BasedOn = defaultButtonStyle,
                Setters =
                {
                    new Setter
                    {
                        // On iOS the corner radius is 20 and the side padding is 30. Elsewhere the
                        // radius is int.MaxValue, far above any button's half height, and the side
                        // padding is 55. Vertical padding is 0 on both.
                        Property = Button.TextColorProperty,
                        Value = Color.White
                    },
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = ThemeColor
                    },
                    new Setter
                    {
                        Property = Button.CornerRadiusProperty,
                        Value = IsIOS ? 20 : int.MaxValue
                    },
                    new Setter
                    {
                        Property = CustomButton.PaddingProperty,
                        Value = new Thickness(IsIOS ? 30 : 55, 0),
                    },
                    new Setter
                    {
                        Property = Button.FontSizeProperty,
                        Value = ButtonFontSize
                    },
                }
            };

            // Everything from ThemeButtonStyle, with the button pushed to the end of its row.
            ThemeCommitButtonStyle = new Style(typeof(Button))
            {
                BasedOn = ThemeButtonStyle,
                Setters =
                {
                    new Setter
                    {
                        // LayoutOptions(End, false) is end alignment without expansion, the same
                        // value as LayoutOptions.End.
                        Property = View.HorizontalOptionsProperty,
                        Value = new LayoutOptions(LayoutAlignment.End, false)
                    },
                }
            };

            // Not based on labelStyle, so its background and horizontal options are the control
            // defaults.
            HeaderLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        // Small SectionTextColor text with a 24-unit top margin (ContentTopMargin)
                        // separates sections.
                        Property = Label.FontFamilyProperty,
                        Value = ListTextFontFamily
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = SubtitleFontSize
                    },
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = SectionTextColor
                    },
                    new Setter
                    {
                        Property = View.MarginProperty,
                        Value = ContentTopMargin,
                    }
                }
            };

            // The factory runs once per header, so each header gets its own label, bindings and
            // separator.
            HeaderTemplate = new DataTemplate(() =>
            {
                // HeaderLabelStyle must already be assigned, which holds because it is built just
                // above.
                var headerLabel = new Label {Style = HeaderLabelStyle};
                
                // The empty path binds to the binding context itself. StringFormat "{0}" formats
                // that object as text, so a non-string context still produces a label string.
                headerLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Path="",
                    Mode = BindingMode.OneWay,
                    StringFormat= "{0}"
                });

                // Visibility is bound to the label's own Text through the converter, so a null,
                // empty or whitespace header hides the label while the separator stays.
                headerLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding
                {
                    Path = nameof(Label.Text),
                    Source = headerLabel,
                    Converter = NotNullOrWhitespaceToBoolConverter.Instance,
                    Mode = BindingMode.OneWay,
                });


                // Zero spacing places the separator directly under the label; Margin 0 on the
                // separator removes any outer margin.
                return new StackLayout
                {
                    BackgroundColor = PageBackgroundColor,
                    Spacing = 0,
                    Children =
                    {
                        headerLabel,
                        new Seperator
                        {
                            Margin = new Thickness(0),
                        }
                    }
                };
            });

            // Builds on labelStyle, then stretches horizontally, centers vertically, and adds
            // margins: left equal to PagePadding.Left (30), 15 above and below, and 0 on the
            // right.
            MenuLabelStyle = new Style(typeof(Label))
            {
                BasedOn = labelStyle,
                Setters =
                {
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty,
                        Value = LayoutOptions.FillAndExpand
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Center
                    },
                    new Setter
                    {
                        Property = View.MarginProperty,
                        Value = new Thickness(PagePadding.Left, 15, 0, 15),
                    }
                }
            };

            // Identical to the default separator style except for its height of 0.5 instead of 1.
            ThinSeperatorStyle = new Style(typeof(Seperator))
            {
                Setters =
                {
                    new Setter
                    {
                        // Both HeightRequest and MinimumHeightRequest are 0.5, so layout keeps the
                        // line at that height.
                        Property = VisualElement.BackgroundColorProperty,
                        Value = SectionTextColor
                    },
                    new Setter
                    {
                        Property = VisualElement.HeightRequestProperty,
                        Value = 0.5
                    },
                    new Setter
                    {
                        Property = VisualElement.MinimumHeightRequestProperty,
                        Value = 0.5
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Center
                    },
                }
            };

            // Each icon style below differs from baseImageStyle only in its source name, so fit
            // and centering stay shared.
            RightArrowImageStyle = new Style(typeof(Image))
            {
                BasedOn = baseImageStyle,
                Setters =
                {
                    new Setter
                    {
                        // The value is a resource name string given to Image.Source.
                        Property = Image.SourceProperty,
                        Value = "right_arrow",
                    },
                }
            };

            MoreImageStyle = new Style(typeof(Image))
            {
                BasedOn = baseImageStyle,
                Setters =
                {
                    new Setter
                    {
                        // Resource name for the more icon.
                        Property = Image.SourceProperty,
                        Value = "more_icon",
                    },
                }
            };

            EditImageStyle = new Style(typeof(Image))
            {
                BasedOn = baseImageStyle,
                Setters =
                {
                    new Setter
                    {
                        // Resource name for the edit icon.
                        Property = Image.SourceProperty,
                        Value = "edit_icon",
                    },
                }
            };

            RemoveImageStyle = new Style(typeof(Image))
            {
                BasedOn = baseImageStyle,
                Setters =
                {
                    new Setter
                    {
                        // Resource name for the remove icon; the last style the static constructor
                        // builds.
                        Property = Image.SourceProperty,
                        Value = "remove_icon",
                    },
                }
            };
        }
        #endregion
    }
}
