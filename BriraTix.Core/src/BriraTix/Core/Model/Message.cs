/*
 * Message keeps its values in ModelBase's property store and reads and writes each one through a
 * lambda that names the property. ToXml builds an element named after the runtime type, with
 * children for CreatedDateTime, the text, the button set and the icon, each named by
 * GetPropertyName.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows;
using System.Xml.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Model;

public class Message : ModelBase<IMessage>, IMessage
{
  public override XElement ToXml()
  {
    return new XElement(new XElement(GetType().Name,
      new XElement(GetPropertyName(p => p.CreatedDateTime), GetPropertyValue(p => p.CreatedDateTime)),
      new XElement(GetPropertyName(p => p.InformationalMessage), GetPropertyValue(p => p.InformationalMessage)),
      new XElement(GetPropertyName(p => p.MessageBoxButton), GetPropertyValue(p => p.MessageBoxButton)),
      new XElement(GetPropertyName(p => p.MessageBoxImage), GetPropertyValue(p => p.MessageBoxImage))));
  }

  [StringLength(255)]
  public string InformationalMessage
  {
    get => (string)GetPropertyValue(p => p.InformationalMessage);
    set => SetPropertyValue(p => p.InformationalMessage, value);
  }

  [Required]
  public MessageBoxButton MessageBoxButton
  {
    // An unset value comes back as null, and unboxing null to an enum would throw, so it falls
    // back to the default (0, MessageBoxButton.OK). The image getter does the same with
    // MessageBoxImage.None.
    get => (MessageBoxButton)(GetPropertyValue(p => p.MessageBoxButton) ?? default(MessageBoxButton));
    set => SetPropertyValue(p => p.MessageBoxButton, value);
  }

  [Required]
  public MessageBoxImage MessageBoxImage
  {
    get => (MessageBoxImage)(GetPropertyValue(p => p.MessageBoxImage) ?? default(MessageBoxImage));
    set => SetPropertyValue(p => p.MessageBoxImage, value);
  }
}
