/*
 * A named, described group that holds an ordered list of slides.
 */
using Alchemy.WebView.Models;
using System.Collections.Generic;

namespace Alchemy.WebView.Interfaces;

public interface IGroup
{
    string Id { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    List<SlideModel> Slides { get; set; }
}
