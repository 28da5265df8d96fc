/*
 * Shows a row of green chips that scrolls sideways, one chip for each entry in Items: the Guid is
 * the key and the string is the chip text. Setting Items draws nothing, so DisplayLozenges must be
 * called to draw the chips. Each call clears the row and builds every chip again. Each chip has an
 * "x" that runs RemoveCommand with the entry's Guid, removes that entry from Items and redraws.
 * The views are created on the calling thread, but every change to the row is posted to the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Capture.Common.Controls;
using Xamarin.Forms;

namespace Capture.Mobile.Controls
{
   public class Lozenges : ScrollView
   {
       private Dictionary<Guid,string> _items;
       /// <summary>
       /// This is the dictionary the caller passed in, not a copy, so removing a chip also removes
       /// its entry from the caller's dictionary.
       /// </summary>
       public Dictionary<Guid,string> Items
       {
           get { return _items;}
           set
           {
               if (Equals(_items, value)) return;
               _items = value;
               OnPropertyChanged();
           }
       }

       private ICommand _removeCommand;
       public ICommand RemoveCommand
       {
           get { return _removeCommand;}
           set
           {
               if (Equals(_removeCommand, value)) return;
               _removeCommand = value;
               OnPropertyChanged();
           }
       }

       private readonly StackLayout _itemsLayout;

       public Lozenges()
       {
           _itemsLayout = new StackLayout()
           {
               VerticalOptions = LayoutOptions.FillAndExpand,
               HorizontalOptions = LayoutOptions.FillAndExpand,
               Orientation = StackOrientation.Horizontal
           };

           Content = _itemsLayout;
       }

       public void ClearLozenges()
       {
           // Unlike DisplayLozenges, this changes the row directly without posting to the main
           // thread.
           _itemsLayout.Children.Clear();
       }

       public void DisplayLozenges()
       {
           // With no items, the only step left is to empty the row.
           if (Items == null || !Items.Any())
           {
               Device.BeginInvokeOnMainThread(() => { _itemsLayout.Children.Clear(); });
               return;
           }
           
           Device.BeginInvokeOnMainThread(() => { _itemsLayout.Children.Clear(); });
           foreach (var lozenge in Items.Keys)
           {
               var label = new Label()
               {
                   Text = Items[lozenge],
                   TextColor = Color.White,
                   VerticalOptions = LayoutOptions.Center,
                   HeightRequest = 50,
                   LineBreakMode = LineBreakMode.TailTruncation,
                   FontFamily = Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto" : "Roboto-Light"
               };

               var xLabel = new Label
               {
                   Text = "x",
                   TextColor = Color.White,
                   FontSize = 15,
                   FontAttributes = FontAttributes.Bold
               };

               var xCard = new CardView()
               {
                   Content = xLabel,
                   BackgroundColor = Color.Transparent,
                   VerticalOptions = LayoutOptions.Start,
                   HorizontalOptions = LayoutOptions.Start,
                   Padding = new Thickness(5, 0, 5, 0),
                   HasShadow = false
               };

               var removeTap = new TapGestureRecognizer();
               // Each pass of the loop captures its own key, so every x removes only the chip it
               // sits on.
               removeTap.Tapped += (o, e) =>
               {
                   // RemoveCommand runs first and is given the Guid. The ContainsKey check then
                   // leaves Items as it is if the entry is already gone.
                   RemoveCommand.Execute(lozenge);
                   if (Items.ContainsKey(lozenge))
                   {
                       Items.Remove(lozenge);
                   }
               
                   // The row is rebuilt from the updated Items and not changed one chip at a time.
                   DisplayLozenges();
               };
               xCard.GestureRecognizers.Add(removeTap);

               var subLayout = new StackLayout()
               {
                   Orientation = StackOrientation.Horizontal,
                   VerticalOptions = LayoutOptions.Start
               };
               
               // A corner radius of 13 on a chip 25 high gives the chip nearly round ends.
               var layOut = new CardView()
               {
                   BackgroundColor = Color.FromHex("25c164"),
                   CornerRadius = 13,
                   Content = subLayout,
                   Padding = new Thickness(8, 2, 3, 0),
                   HeightRequest = 25,
                   HorizontalOptions = LayoutOptions.Start,
                   VerticalOptions = LayoutOptions.Start
               };
               
               subLayout.Children.Add(label);
               subLayout.Children.Add(xCard);

               // The add is posted to the main thread, the same as the clear above it.
               Device.BeginInvokeOnMainThread(() => { _itemsLayout.Children.Add(layOut); });
           }
       }
   }
}
