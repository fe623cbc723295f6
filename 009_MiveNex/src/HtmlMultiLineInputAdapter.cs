using System;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Web.UI.MobileControls.Adapters;
using MiveNex;

namespace MiveNex
{

public class HtmlMultiLineInputAdapter : HtmlTextBoxAdapter
{
    public HtmlMultiLineInputAdapter():base()
    {
	}

    /*
     * MultiLineInput Class in this directory has the Control
     * of this adapter. We are exposing other properities for rendering
     * MultiLine TextBox.
    */
    protected new MultiLineInput Control
    {
		// Hides the base property to give typed access to Rows, Cols and TextValue.
		get
        { 
            // The cast throws if this adapter is attached to anything other than a MultiLineInput.
            return (MultiLineInput)base.Control; 
        }
    }
    
    /*
     * We have overridden Render since we are going to render a MultiLineTextBox
    */
    public override void Render(HtmlMobileTextWriter writer)
    {
        /*
         * Create a new div for rendering MultiLineInput
         */
        writer.EnterLayout(Style);

        /*
         * Open a Html Tag 
         * <textarea
         */
        writer.WriteBeginTag(HtmlTextWriterTag.Textarea.ToString().ToLower());

        // The name has to carry the UniqueID because LoadPostData looks up the posted value by
        // that key.
        string name;
        /*
		 * Substitute colon, if needed, for the name attribute
		 * This is done to support Openwave Simulator. 
		 */
        if (Device.RequiresAttributeColonSubstitution)
        {
            // For example, "Form1:Input1" is written as "Form1,Input1" on devices that need this
            // substitution.
            name = Control.UniqueID.Replace(':', ',');
        }
        else
        {
            name = Control.UniqueID;
        }

        /*
         * Write the name attribute
         * <textarea name="Control.UniqueId"
         */
        writer.WriteAttribute("name", name);

        /*
         * Write Cols attribute defines columns of the 
         * <textarea name="Control.UniqueId" cols = "10"
         */
        writer.WriteAttribute("cols", (Control.Cols).ToString());
        
        /*
         * Write Rows attribute defines rows of the 
         * <textarea name="Control.UniqueId" cols = "10" rows = "10"
         */
        writer.WriteAttribute("rows", (Control.Rows).ToString());

        /*
         * Write any other attributes as set by the developer
         */
        this.AddAttributes(writer);

        /*
         * Close TextArea Tag, and encoded text if any
         * <textarea name="Control.UniqueId" cols = "10" rows = "10">
         * {Control.Text}
         */
        writer.Write(">");

        // Decoded text is written so the field shows real line breaks instead of the marker, and
        // it is encoded so markup in it stays plain text.
        writer.WriteEncodedText(Control.TextValue);

        /*
         * Close TextArea
         */
        writer.WriteEndTag(HtmlTextWriterTag.Textarea.ToString().ToLower());

        /*
         * Close div writer.EnterLayout(Style);
         */
        writer.ExitLayout(Style, Control.BreakAfter);
    } // Render()
}
}
