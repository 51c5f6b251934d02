/*
 * Implements IGroup with a list of slides.
 */
using Alchemy.WebView.Interfaces;
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class GroupModel : IGroup
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Starts empty, so slides can be added without a null check.
    /// </summary>
    public List<SlideModel> Slides { get; set; } = new List<SlideModel>();
}
