/*
 * Supplies a designer dropdown for a string property whose choices are the IDs of the CheckBoxList
 * controls among the container's components, with a generated "_ctl" prefix cut off.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace telririx
{
    /// <summary>
    /// Offers the IDs of the CheckBoxList controls of the container as standard values
    /// </summary>
    public class CheckBoxListConvert : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList controlIds = new ArrayList();

            foreach (Control ctrl in context.Container.Components)
            {
                try
                {
                    // This is an exact type match, so controls derived from CheckBoxList are not
                    // offered.
                    if (ctrl.GetType() == typeof(CheckBoxList))
                    {
                        //strip the generated prefix of the ID
                        if (ctrl.ID.StartsWith("_ctl"))
                        {
                            // Example: "_ctl0_Choices" has its next '_' at index 5, so six
                            // characters go and "Choices" remains; with no further '_', IndexOf
                            // gives -1 and nothing is removed.
                            controlIds.Add(ctrl.ID.Remove(0, ctrl.ID.IndexOf('_', 1) + 1));
                        }
                        else
                        {
                            controlIds.Add(ctrl.ID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return new StandardValuesCollection(controlIds);
        }
    }
}
