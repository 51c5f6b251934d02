/*
 * Carries the MessageBoxResult chosen for a message, held in ModelBase's property store in the
 * same way as Message. ToXml writes an element named after the runtime type, with CreatedDateTime
 * and the result as children.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows;
using System.Xml.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Model;

public class MessageReply : ModelBase<IMessageReply>, IMessageReply
{
  [Required]
  public MessageBoxResult MessageBoxResult
  {
    get => (MessageBoxResult)GetPropertyValue(p => p.MessageBoxResult);
    set => SetPropertyValue(p => p.MessageBoxResult, value);
  }

  public override XElement ToXml()
  {
    return new XElement(new XElement(GetType().Name,
      new XElement(GetPropertyName(p => p.CreatedDateTime), GetPropertyValue(p => p.CreatedDateTime)),
      new XElement(GetPropertyName(p => p.MessageBoxResult), GetPropertyValue(p => p.MessageBoxResult))));
  }
}
