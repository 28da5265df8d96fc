/*
 * Flattens target trees without recursion, using an explicit stack, and converts transport
 * summaries into view-model summaries. DescendantsAndSelf lists transport nodes in pre-order,
 * starting with the given node. Descendants lists view-model nodes below the given one, excluding
 * it. ToTargetSummary does recurse, copying each level's children into a new ObservableCollection.
 */
using System.Collections.Generic;
using System.Linq;
using Capture.Mobile.Shared.Transport;
using Capture.Mobile.ViewModels;
using TargetSummary = Capture.Mobile.ViewModels.TargetSummary;

namespace Capture.Mobile.Extensions
{
    public static class TargetExtensions
    {
        public static IList<TargetTransportSummary> DescendantsAndSelf(this TargetTransportSummary item)
        {
            // Null input yields an empty list rather than null.
            IList<TargetTransportSummary> descendants = new List<TargetTransportSummary>();

            if (item != null)
            {
                // Using a stack (Не рекурсивно)
                Stack<TargetTransportSummary> stack = new Stack<TargetTransportSummary>();
                stack.Push(item);

                while (stack.Count > 0)
                {
                    TargetTransportSummary current = stack.Pop();
                    descendants.Add(current);

                    if (current.Children != null)
                    {
                        // Children are pushed last to first so the first child pops next: root A
                        // with children B, C (B having child D) yields A, B, D, C.
                        for (int i = current.Children.Count - 1; i >= 0; i--)
                        {
                            stack.Push((current.Children[i]));
                        }
                    }
                }
            }

            return descendants;
        }

        public static TargetSummary ToTargetSummary(this TargetTransportSummary item)
        {
            if (item == null) return null;

            return new TargetSummary
            {
                TargetId = item.TargetId.Value,
                ParentId = item.ParentId,
                Name = item.Name,
                GroupedTargets = item.Children != null ? new System.Collections.ObjectModel.ObservableCollection<TargetSummary>(item.Children.Select(child => child.ToTargetSummary())) : null
            };
        }


        public static List<TargetSummary> Descendants(this TargetSummary target)  // Не рекурсивно
        {
            var descendants = new List<TargetSummary>();
            // A null target or null GroupedTargets gives an empty list.
            if (target?.GroupedTargets != null)
            {
                var stack = new Stack<TargetSummary>();
                // Children are pushed in order, so siblings come out last first: B, C under the
                // target (B having child D) yields C, B, D.
                for (int i = 0; i < target.GroupedTargets.Count; i++)
                {
                    stack.Push(target.GroupedTargets[i]);
                }

                while (stack.Count != 0)
                {
                    var current = stack.Pop();
                    descendants.Add(current);
                    if (current.GroupedTargets != null)
                    {
                        for (int i = 0; i < current.GroupedTargets.Count; i++)
                        {
                            stack.Push(current.GroupedTargets[i]);
                        }
                    }
                }
            }

            return descendants;
        }        
    }
}
