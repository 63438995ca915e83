/*
 * Custom view that carries layout settings and an item list as bindable properties, plus two
 * selection events. Callers raise the events through NotifyItemSelected and
 * NotifyItemSelectedForList rather than invoking them directly, and each Notify method does
 * nothing when no handler is attached. The sizing properties mix int, float and double types, and
 * each default is cast to match its declared type. Two independent selection flags exist: the
 * bindable CanSelectItems, false by default, and the plain SelectionEnabled, set true in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using BRINOFEN.Base.Models.Templates;
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
    public class CollectionView : View
    {
        /// <summary>
        /// The default list is created once when the property is registered, so every view that
        /// never sets Items returns that same List instance.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(propertyName: "Items", returnType: typeof(List<TemplateWidgetNode>), declaringType: typeof(CollectionView), defaultValue: new List<TemplateWidgetNode>());

        public List<TemplateWidgetNode> Items
        {
            get => (List<TemplateWidgetNode>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Plain string with default "feed"; nothing here restricts which values are allowed.
        /// </summary>
        public static readonly BindableProperty CellTypeProperty =
            BindableProperty.Create(propertyName: "CellType", returnType: typeof(string), declaringType: typeof(CollectionView), defaultValue: "feed");

        public string CellType
        {
            get => (string)GetValue(CellTypeProperty);
            set => SetValue(CellTypeProperty, value);
        }

        public static readonly BindableProperty CurrentLetterProperty =
            BindableProperty.Create(propertyName: "CurrentLetter", returnType: typeof(int), declaringType: typeof(CollectionView), defaultValue: 0);


        public int CurrentLetter
        {
            get => (int)GetValue(CurrentLetterProperty);
            set => SetValue(CurrentLetterProperty, value);
        }


        /// <summary>
        /// Defaults to two columns; zero or negative values are not rejected here.
        /// </summary>
        public static readonly BindableProperty ColumnsCountProperty =
            BindableProperty.Create(propertyName: "ColumnsCount", returnType: typeof(int), declaringType: typeof(CollectionView), defaultValue: 2);

        public int ColumnsCount
        {
            get => (int)GetValue(ColumnsCountProperty);
            set => SetValue(ColumnsCountProperty, value);
        }

        public static readonly BindableProperty CellHeightProperty =
            BindableProperty.Create(propertyName: "CellHeight", returnType: typeof(int), declaringType: typeof(CollectionView), defaultValue: 0);

        public int CellHeight
        {
            get => (int)GetValue(CellHeightProperty);
            set => SetValue(CellHeightProperty, value);
        }

        /// <summary>
        /// The (float)0 cast matters: BindableProperty.Create throws if the default value's type
        /// does not match returnType, and a bare 0 would be an int.
        /// </summary>
        public static readonly BindableProperty ImageAspectProperty =
            BindableProperty.Create(propertyName: "ImageAspect", returnType: typeof(float), declaringType: typeof(CollectionView), defaultValue: (float)0);

        public float ImageAspect
        {
            get => (float)GetValue(ImageAspectProperty);
            set => SetValue(ImageAspectProperty, value);
        }

        /// <summary>
        /// Width and height both default to 500 units until set.
        /// </summary>
        public static readonly BindableProperty CollectionHeightProperty =
            BindableProperty.Create(propertyName: "CollectionHeight", returnType: typeof(int), declaringType: typeof(CollectionView), defaultValue: 500);

        public int CollectionHeight
        {
            get => (int)GetValue(CollectionHeightProperty);
            set => SetValue(CollectionHeightProperty, value);
        }

        public static readonly BindableProperty CollectionWidthProperty =
            BindableProperty.Create(propertyName: "CollectionWidth", returnType: typeof(int), declaringType: typeof(CollectionView), defaultValue: 500);

        public int CollectionWidth
        {
            get => (int)GetValue(CollectionWidthProperty);
            set => SetValue(CollectionWidthProperty, value);
        }

        /// <summary>
        /// ColumnSpacing is an int (default 5) while RowSpacing below is a double (default 0), so
        /// the two are set with different numeric types.
        /// </summary>
        public static readonly BindableProperty ColumnSpacingProperty =
            BindableProperty.Create(propertyName: "ColumnSpacing", returnType: typeof(int), declaringType: typeof(CollectionView), defaultValue: 5);

        public int ColumnSpacing
        {
            get => (int)GetValue(ColumnSpacingProperty);
            set => SetValue(ColumnSpacingProperty, value);
        }

        public static readonly BindableProperty CanSelectItemsProperty =
            BindableProperty.Create(propertyName: "CanSelectItems", returnType: typeof(bool), declaringType: typeof(CollectionView), defaultValue: false);

        public bool CanSelectItems
        {
            get => (bool)GetValue(CanSelectItemsProperty);
            set => SetValue(CanSelectItemsProperty, value);
        }

        public static readonly BindableProperty ItemWidthProperty =
            BindableProperty.Create(propertyName: "ItemWidth", returnType: typeof(int), declaringType: typeof(CollectionView), defaultValue: 150);

        public int ItemWidth
        {
            get => (int)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        /// <summary>
        /// ItemHeight is a double defaulting to 200, whereas ItemWidth above is an int defaulting
        /// to 150.
        /// </summary>
        public static readonly BindableProperty ItemHeightProperty =
            BindableProperty.Create(propertyName: "ItemHeight", returnType: typeof(double), declaringType: typeof(CollectionView), defaultValue: (double)200);

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public static readonly BindableProperty RowSpacingProperty =
            BindableProperty.Create(propertyName: "RowSpacing", returnType: typeof(double), declaringType: typeof(CollectionView), defaultValue: (double)0);

        public double RowSpacing
        {
            get => (double)GetValue(RowSpacingProperty);
            set => SetValue(RowSpacingProperty, value);
        }



        public CollectionView()
        {
            SelectionEnabled = true;
        }

        /// <summary>
        /// Ordinary auto-property, not bindable: XAML bindings cannot target it and changing it
        /// raises no PropertyChanged.
        /// </summary>
        public bool SelectionEnabled { get; set; }


        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        /// <summary>
        /// Returns the event's current delegate, or null with no subscribers; delegates are
        /// immutable, so the returned value does not reflect handlers added or removed later.
        /// </summary>
        public EventHandler<SelectedItemChangedEventArgs> OnClickListener
        {
            get { return ItemSelected; }
        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op with no subscribers; the item is passed
        /// as SelectedItem of the event args.
        /// </summary>
        public void NotifyItemSelected(Object item) =>
                this.ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item));


        public event EventHandler<SelectedItemChangedEventArgs> ItemSelectedForList;
        

        /// <summary>
        /// The key/value pair is boxed into SelectedItem, so handlers must cast it back to
        /// KeyValuePair&lt;int,bool&gt;; nothing is raised when no handler is attached.
        /// </summary>
        public void NotifyItemSelectedForList(KeyValuePair<int,bool> updatedItem)
        {
            if (ItemSelectedForList != null)
            {
                ItemSelectedForList(this, new SelectedItemChangedEventArgs(updatedItem));
            }
        }
    }

}
