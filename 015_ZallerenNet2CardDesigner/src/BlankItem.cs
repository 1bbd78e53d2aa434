/*
 * Defines a placeholder card item that draws with a gray foreground and exposes almost none of the
 * image item's settings. When the settable-property list is built, it takes the base list and then
 * removes size, pixel, text, colour, gradient, image, border and transparency entries. It also
 * swaps the locked-contents behaviour for unlocked contents. Read-only overrides marked
 * non-browsable keep the inherited appearance properties out of the property grid while still
 * returning the base values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.CardDesigner
{
  public class BlankItem : ImageItem
  {
    /// <summary>
    /// Only the foreground colour differs from the inherited defaults; every other field keeps what
    /// the base constructor set.
    /// </summary>
    public BlankItem()
    {
      _foreColour = Color.Gray;
    }

    /// <summary>
    /// The base list must be filled first, because every line after it edits that list.
    /// </summary>
    protected override void InitialiseCanSetList()
    {
      base.InitialiseCanSetList();
      _canSetList.Remove(PropertyType.Height.ToString());
      _canSetList.Remove(PropertyType.Pixels.ToString());
      _canSetList.Remove(PropertyType.Width.ToString());
      _canSetList.Remove(PropertyType.Text.ToString());
      _canSetList.Remove(PropertyType.Colour.ToString());
      _canSetList.Remove(PropertyType.Gradient.ToString());
      _canSetList.Remove(PropertyType.Image.ToString());
      _canSetList.Remove(PropertyType.Border.ToString());
      _canSetList.Remove(PropertyType.TransparencyLevel.ToString());
      _canSetList.Add(PropertyBehaviour.UnlockedContents.ToString());
      _canSetList.Remove(PropertyBehaviour.LockedContents.ToString());
    }

    /// <summary>
    /// Each getter-only override below hides its property from the property grid and returns the
    /// inherited value.
    /// </summary>
    [Browsable(false)]
    public override Single DisplayBorderSize { get { return base.DisplayBorderSize; } }

    [Browsable(false)]
    public override String ImageFill { get { return base.ImageFill; } }

    [Browsable(false)]
    public override String GradientFill { get { return base.GradientFill; } }

    [Browsable(false)]
    public override Color ForeColour { get { return base.ForeColour; } }

    [Browsable(false)]
    public override Color BackColour { get { return base.BackColour; } }

    [Browsable(false)]
    public override String ImageId { get { return _text; }  /* same for compatibility in saving text and images */ }

    [Browsable(false)]
    public override Color BorderColour { get { return base.BorderColour; } }

    [Browsable(false)]
    public override DashStyle BorderStyle { get { return base.BorderStyle;} }

    [Browsable(false)]
    public override int Transparency { get { return base.Transparency; } }

    // Log4Net logger instance.
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
