/*
 * Builds a stack of views from a list: each item gets a view made from ItemTemplate, with that
 * item as its binding context. The layout is built only when both ItemsSource and ItemTemplate are
 * set, and it is rebuilt from nothing each time either property is replaced. Changes inside the
 * list do not trigger a rebuild. SeparatorVisible has no change callback, so a new value shows
 * only at the next rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Common.Controls
{
	public class StackList : StackLayout
	{
		public static readonly BindableProperty ItemsSourceProperty =
	BindableProperty.Create("ItemsSource", typeof(IList), typeof(StackList), default(object), BindingMode.OneWay, null, OnItemsSourceChanged);

		public bool SeparatorVisible
		{
			get { return (bool)GetValue(SeparatorVisibleProperty); }
			set
			{
				// The property setters return early when the value is unchanged, so setting the
				// same value again raises no change.
				if (SeparatorVisible == value) return;
				SetValue(SeparatorVisibleProperty, value);
				this.OnPropertyChanged();
			}
		}

		public static readonly BindableProperty SeparatorVisibleProperty = BindableProperty.Create("SeparatorVisible", typeof(bool), typeof(StackList), false, BindingMode.OneWay, null, null);

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set
			{
				if (Equals(ItemsSource, value)) return;
				SetValue(ItemsSourceProperty, value);
				this.OnPropertyChanged();
			}
		}

		public static readonly BindableProperty ItemTemplateProperty =
BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(StackList), default(object), BindingMode.OneWay, null, OnItemTemplateChanged);

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set
			{
				if (Equals(ItemTemplate, value)) return;
				SetValue(ItemTemplateProperty, value);
				this.OnPropertyChanged();
			}
		}

		private static void OnItemTemplateChanged(BindableObject pObj, object pOldVal, object pNewVal)
		{
			StackList l;
			if ((l = pObj as StackList) != null && l.ItemsSource != null)
			{
				l.BuildLayout();
			}

			// Setting a template also rebuilds the parent when the parent is itself a StackList,
			// so a nested list is rebuilt by the list that holds it.
			StackList lst = l.Parent as StackList;
			if (lst != null)
			{
				lst.BuildLayout();
			}
		}

		private static void OnItemsSourceChanged(BindableObject pObj, object pOldVal, object pNewVal)
		{
			StackList l;
			if ((l = pObj as StackList) != null && l.ItemTemplate != null)
			{
				l.BuildLayout();
			}
		}

		private void BuildLayout()
		{
			// All current children are removed first, so each rebuild starts with no children and
			// adds every view again.
			Children.Clear();
			if (this.ItemsSource != null && ItemTemplate != null)
			{
				// When the template is a DataTemplateSelector, a template is chosen for each item,
				// so one list can hold different kinds of view. Otherwise every item uses the same
				// template.
				var templateSelector = ItemTemplate as DataTemplateSelector;
				foreach (var binding in this.ItemsSource)
				{
					View view = null;
					if (templateSelector != null)
						view = (View)templateSelector.SelectTemplate(binding, null).CreateContent();
					else
						view = (View)ItemTemplate.CreateContent();

					view.BindingContext = binding;
					Children.Add(view);

					// When turned on, a thin grey line, 80 wide and 1 high, follows every item,
					// the last one included.
					if (SeparatorVisible)
					{
						Children.Add(new BoxView()
						{
							Color = Color.LightGray,
							WidthRequest = 80,
							HeightRequest = 1
						});
					}
				}
			}
		}
	}

}
