using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Avail.UI.Controls
{
  /// <summary>
  /// Represents a virtualized stack panel that provides smooth scrolling.
  /// </summary>
  public class VirtualizingSmoothStackPanel : VirtualizingPanel, IScrollInfo
  {
    /// <summary>
    /// Initializes a new <see cref="VirtualizingSmoothStackPanel"/> instance.
    /// </summary>
    public VirtualizingSmoothStackPanel()
    {
      // The whole panel is shifted by this transform rather than by moving children, so scrolling
      // between item boundaries stays smooth; SetVerticalOffset keeps its Y equal to minus the
      // offset.
      RenderTransform = _trans;
    }

    /// <summary>
    /// Represents the desired height of a single child on the panel.
    /// </summary>
    /// <remarks>
    /// This is a dependency property.
    /// </remarks>
    public static readonly DependencyProperty ItemHeightProperty =
        DependencyProperty.RegisterAttached(
            "ItemHeight",
            typeof(double),
            typeof(VirtualizingSmoothStackPanel),
            new FrameworkPropertyMetadata(80d,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange));

    [TypeConverter(typeof(LengthConverter))]
    public double ItemHeight
    {
      get { return (double)GetValue(ItemHeightProperty); }
      set { SetValue(ItemHeightProperty, value); }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      var itemsControl = ItemsControl.GetItemsOwner(this);
      var itemsCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;

      if (itemsCount == 0)
      {
        // There are no items, there is no need to update the scroll info.
        return new Size();
      }

      var childSize = GetChildSize(availableSize);
      UpdateScrollInfo(availableSize);

      var currentChildren = InternalChildren;
      var itemGenerator = ItemContainerGenerator;

      var firstVisibleIndex = GetFirstVisibleIndex();
      var lastVisibleIndex = GetLastVisibleIndex();

      // Three extra items are realized on each side of the visible range so small scrolls show
      // already measured containers. With offset 200, height 80 and a 400 viewport, items 2 to 5
      // are visible and 0 to 8 are realized.
      int startIndex = Math.Max(0, firstVisibleIndex - 3);
      int endIndex = Math.Min(itemsCount - 1, lastVisibleIndex + 3);

      // Get the generator position of the first visible data item
      GeneratorPosition startPos = itemGenerator.GeneratorPositionFromIndex(startIndex);

      // Index in the children collection at which the first generated container must be inserted
      int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

      using (itemGenerator.StartAt(startPos, GeneratorDirection.Forward, true))
      {
        for (int itemIndex = startIndex; itemIndex <= endIndex; ++itemIndex, ++childIndex)
        {
          bool newlyRealized;

          var child = itemGenerator.GenerateNext(out newlyRealized) as UIElement;
          // Containers that were already realized are in the children collection at this position,
          // so only new ones are inserted.
          if (newlyRealized)
          {
            // The item just got realized (a new child container was created and prepared by the ItemContainerGenerator),
            // insert the new child container at the current position
            if (childIndex >= InternalChildren.Count)
            {
              AddInternalChild(child);
            }
            else
            {
              InsertInternalChild(childIndex, child);
            }

            itemGenerator.PrepareItemContainer(child);
          }
          // Measure each child with the same availableSize constraint.
          child.Measure(childSize);
        }
      }
      // Containers outside the realized range are removed from both the generator and the children
      // after generation, so the children count stays bounded by the window size.
      CleanUpItems(startIndex, endIndex);
      // The panel always claims the whole available size; the scroll extent, not the desired size,
      // carries the list height.
      return availableSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      var itemGenerator = ItemContainerGenerator;
      UpdateScrollInfo(finalSize);

      for (var i = 0; i < Children.Count; i++)
      {
        var child = Children[i];

        // Map the child offset to an item offset. 
        var itemIndex = itemGenerator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
        // Children are placed at their absolute item position; the panel's translate transform
        // then moves them into view.
        ArrangeChild(itemIndex, child, finalSize);
      }
      return finalSize;
    }

    private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
    {
      var children = InternalChildren;
      var itemGenerator = ItemContainerGenerator;

      // Iterating backwards keeps the positions of unvisited children valid while children are
      // removed.
      for (var i = children.Count - 1; i >= 0; i--)
      {
        var childGeneratorPos = new GeneratorPosition(i, 0);
        int itemIndex = itemGenerator.IndexFromGeneratorPosition(childGeneratorPos);

        if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
        {
          itemGenerator.Remove(childGeneratorPos, 1);
          RemoveInternalChildRange(i, 1);
        }
      }
    }

    /// <summary>
    /// Only removals, replacements and moves drop containers here; additions and resets leave the
    /// children as they are.
    /// </summary>
    protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
    {
      switch (args.Action)
      {
        case NotifyCollectionChangedAction.Remove:
        case NotifyCollectionChangedAction.Replace:
        case NotifyCollectionChangedAction.Move:
          RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
          break;
      }
    }

    private Size GetChildSize(Size constrainArea)
    {
      return new Size(constrainArea.Width, ItemHeight);
    }

    private int GetFirstVisibleIndex()
    {
      // A zero or negative item height gives an infinite or invalid index here; the item height
      // default is 80.
      return (int)Math.Floor(_offset.Y / ItemHeight);
    }

    private int GetLastVisibleIndex()
    {
      // The ceiling minus one picks the last item that is at least partly visible: offset 200 plus
      // viewport 400 over height 80 gives 8, so index 7.
      return Math.Min((int)Math.Ceiling((_offset.Y + _viewport.Height) / ItemHeight) - 1, GetItemsCount() - 1);
    }

    private int GetItemsCount()
    {
      var itemsControl = ItemsControl.GetItemsOwner(this);
      return itemsControl.Items.Count;
    }

    private void UpdateViewportParameters()
    {
      itemsPerPage = (int)Math.Floor(ViewportHeight / ItemHeight);
    }

    private void ArrangeChild(int itemIndex, UIElement child, Size finalSize)
    {
      var childSize = GetChildSize(finalSize);
      child.Arrange(new Rect(0, ItemHeight * itemIndex, childSize.Width, ItemHeight));
    }

    private void UpdateScrollInfo(Size availableSize)
    {
      var itemsControl = ItemsControl.GetItemsOwner(this);
      var itemsCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
      var childSize = GetChildSize(availableSize);

      // The extent is the item height times the item count, so every item is assumed to have the
      // same height.
      Size extent = new Size(availableSize.Width, childSize.Height * itemsCount);
      if (this._extent != extent)
      {
        this._extent = extent;
        if (_owner != null)
        {
          _owner.InvalidateScrollInfo();
        }
      }

      // Update
      if (availableSize != _viewport)
      {
        this._viewport = availableSize;
        UpdateViewportParameters();
        if (_owner != null)
        {
          _owner.InvalidateScrollInfo();
        }
      }
    }

    #region Implementation of IScrollInfo

    public ScrollViewer ScrollOwner
    {
      get
      {
        return _owner;
      }
      set
      {
        if (_owner != value)
        {
          _owner = value;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether horizontal scrolling is possible in this <see cref="T:System.Windows.Controls.Primitives.IScrollInfo"/>.
    /// </summary>
    /// <returns>
    /// true if scrolling is possible; otherwise, false.
    /// </returns>
    public bool CanHorizontallyScroll
    {
      get
      {
        return _canHScroll;
      }
      set
      {
        _canHScroll = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether vertical scrolling is possible in this <see cref="T:System.Windows.Controls.Primitives.IScrollInfo"/>.
    /// </summary>
    /// <returns>
    /// true if scrolling is possible; otherwise, false.
    /// </returns>
    public bool CanVerticallyScroll
    {
      get
      {
        return _canVScroll;
      }
      set
      {
        _canVScroll = value;
      }
    }

    /// <summary>
    /// Gets the horizontal scroll offset.
    /// </summary>
    /// <returns>
    /// The horizontal offset.
    /// </returns>
    public double HorizontalOffset
    {
      get
      {
        return _offset.X;
      }
    }

    /// <summary>
    /// Gets the vertical scroll offset.
    /// </summary>
    /// <returns>
    /// The vertical scroll offset.
    /// </returns>
    public double VerticalOffset
    {
      get
      {
        return _offset.Y;
      }
    }

    /// <summary>
    /// Gets the vertical size of the extent.
    /// </summary>
    /// <returns>
    /// The vertical size of the extent.
    /// </returns>
    public double ExtentHeight
    {
      get
      {
        return _extent.Height;
      }
    }

    /// <summary>
    /// Gets the horizontal size of the extent.
    /// </summary>
    /// <returns>
    /// The horizontal size of the extent.
    /// </returns>
    public double ExtentWidth
    {
      get
      {
        return _extent.Width;
      }
    }

    /// <summary>
    /// Gets the vertical size of the viewport for this content.
    /// </summary>
    /// <returns>
    /// The vertical size of the viewport for this content.
    /// </returns>
    public double ViewportHeight
    {
      get
      {
        return _viewport.Height;
      }
    }

    /// <summary>
    /// Gets the horizontal size of the viewport for this content.
    /// </summary>
    /// <returns>
    /// The horizontal size of the viewport for this content.
    /// </returns>
    public double ViewportWidth
    {
      get
      {
        return _viewport.Width;
      }
    }

    /// <summary>
    /// Scrolls up within content by one logical unit.
    /// </summary>
    public void LineUp()
    {
      SetVerticalOffset(VerticalOffset - 10);
    }

    /// <summary>
    /// Scrolls down within content by one logical unit.
    /// </summary>
    public void LineDown()
    {
      SetVerticalOffset(VerticalOffset + 10);
    }

    /// <summary>
    /// Scrolls up within content by one page.
    /// </summary>
    public void PageUp()
    {
      SetVerticalOffset(VerticalOffset - _viewport.Height);
    }

    /// <summary>
    /// Scrolls down within content by one page.
    /// </summary>
    public void PageDown()
    {
      SetVerticalOffset(VerticalOffset + _viewport.Height);
    }

    /// <summary>
    /// Scrolls up within content after a user clicks the wheel button on a mouse.
    /// </summary>
    public void MouseWheelUp()
    {
      // With Control held the wheel resizes items instead of scrolling, but this only moves the
      // offset by half an item; item height itself is not changed here.
      if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
      {
        if (VerticalOffset > 0 && ItemHeight < maxItemHeight)
        {
          Scroll(-1, true);
        }
      }
      else
      {
        Scroll(1);
      }
    }

    /// <summary>
    /// Scrolls down within content after a user clicks the wheel button on a mouse.
    /// </summary>
    public void MouseWheelDown()
    {
      if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
      {
        // A Control scroll near the end jumps straight to the bottom, which calls ScrollOwner, so
        // this needs a scroll owner to be set.
        if (VerticalOffset + ItemHeight >= ScrollOwner.ScrollableHeight)
        {
          ScrollOwner.ScrollToBottom();
        }
        else if (VerticalOffset >= 0)
        {
          if (ItemHeight > minItemHeight)
          {
            Scroll(1, true);
          }
        }
      }
      else
      {
        Scroll(-1);
      }
    }

    /// <summary>
    /// Scrolls left within content by one logical unit.
    /// </summary>
    public void LineLeft()
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Scrolls right within content by one logical unit.
    /// </summary>
    public void LineRight()
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Forces content to scroll until the coordinate space of a System.Windows.Media.Visual object is visible.
    /// </summary>
    /// <param name="visual">A System.Windows.Media.Visual that becomes visible.</param>
    /// <param name="rectangle">A bounding rectangle that identifies the coordinate space to make visible.</param>
    /// <returns>A default <see cref="T:System.Windows.Rect"/>.</returns>
    public Rect MakeVisible(Visual visual, Rect rectangle)
    {
      return new Rect();
    }

    /// <summary>
    /// Scrolls left within content after a user clicks the wheel button on a mouse.
    /// </summary>
    public void MouseWheelLeft()
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Scrolls right within content after a user clicks the wheel button on a mouse.
    /// </summary>
    public void MouseWheelRight()
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Scrolls left within content by one page.
    /// </summary>
    public void PageLeft()
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Scrolls right within content by one page.
    /// </summary>
    public void PageRight()
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Sets the amount of horizontal offset.
    /// </summary>
    /// <param name="offset">The degree to which content is horizontally offset from the containing viewport.</param>
    public void SetHorizontalOffset(double offset)
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Sets the amount of vertical offset.
    /// </summary>
    /// <param name="offset">The degree to which content is vertically offset from the containing viewport.</param>
    public void SetVerticalOffset(double offset)
    {
      // An offset that is negative, or any offset when all content fits in the viewport, becomes
      // 0; larger offsets are capped so the viewport bottom meets the extent bottom.
      if (offset < 0 || _viewport.Height >= _extent.Height)
      {
        offset = 0;
      }
      else
      {
        if (offset + _viewport.Height >= _extent.Height)
        {
          offset = _extent.Height - _viewport.Height;
        }
      }

      _offset.Y = offset;

      if (_owner != null)
      {
        _owner.InvalidateScrollInfo();
      }

      // The transform must follow the clamped offset, not the requested one, or content would
      // drift past the ends.
      _trans.Y = -offset;

      // Force us to realize the correct children
      InvalidateMeasure();
    }

    private void Scroll(int delta, bool isResizing = false)
    {
      // Each step moves half an item height; a positive delta scrolls up. With height 80, one step
      // is 40.
      var offset = -Math.Sign(delta) * ItemHeight / 2;
      SetVerticalOffset(VerticalOffset + offset);
    }

    #endregion

    TranslateTransform _trans = new TranslateTransform();
    private ScrollViewer _owner;
    private bool _canHScroll = false;
    private bool _canVScroll = false;
    private Size _extent = new Size(0, 0);
    private Size _viewport = new Size(0, 0);
    private Point _offset;
    private int itemsPerPage;
    private const int minItemHeight = 48;
    private const int maxItemHeight = 132;
  }
}
