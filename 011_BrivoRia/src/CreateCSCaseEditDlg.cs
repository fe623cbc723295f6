/*
 * Builds the create-case dialog in code. It holds the contact and company as a label, boxes for
 * the subject and description, and one pick button each for products and categories, stacked
 * top-down. The constructor first reloads the server's product and category lists into the static
 * m_ProductCategory. The pick buttons hand those lists to CreateCSProductSelectDlg, and the field
 * keeps the choices after the dialog closes. Every new dialog replaces the previous choices with a
 * fresh load.
 */
using System.Windows.Forms;
using System.Xml;

namespace BrivoRia
{
    /// <summary>
    /// The customer service case to create from an e-mail: subject, description, and its products and
    /// categories (the values the server offers, GETPRODUCTCATEGORYUDFS, picked in CreateCSProductSelectDlg).
    /// </summary>
    public class CreateCSCaseEditDlg : Form
    {
        /// <summary>The products and categories a case can have, and the ones chosen.</summary>
        public class ProductCategory
        {
            public PCItemSet Products;
            public PCItemSet Categories;
            /// <summary>
            /// The names default to empty, so when the server sends no matching UDF the button text
            /// is just "...".
            /// </summary>
            public string ProductsName = "";
            public string CategoriesName = "";
        }

        /// <summary>The choices of the last case edited (read by CSCaseSaver after the dialog closes).</summary>
        public static ProductCategory m_ProductCategory;

        public TextBox textBoxSubject = new TextBox { Width = 360 };
        public TextBox textBoxDescription = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Width = 360, Height = 160 };

        public CreateCSCaseEditDlg(string contact, string company, string subject, string description)
        {
            // This must come before PickButton is called below, since PickButton reads the names
            // from m_ProductCategory. Without it the first dialog would fail on a null field.
            m_ProductCategory = LoadProductCategory();
            Text = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_CASE");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The subject goes through EncodeDisplayString, while the description is shown as
            // given.
            textBoxSubject.Text = Utilities.EncodeDisplayString(subject);
            textBoxDescription.Text = description;

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.Add(new Label { Text = contact + (string.IsNullOrEmpty(company) ? "" : " (" + company + ")"), AutoSize = true });
            panel.Controls.Add(textBoxSubject);
            panel.Controls.Add(textBoxDescription);
            panel.Controls.Add(PickButton(true));
            panel.Controls.Add(PickButton(false));
            DialogButtons.AddOkCancel(this, panel);
        }

        private Button PickButton(bool products)
        {
            // The label is fixed when the button is built. The set, however, is read from the
            // static field at click time, so it is whatever the latest load put there.
            string name = products ? m_ProductCategory.ProductsName : m_ProductCategory.CategoriesName;
            Button b = new Button { Text = name + "...", AutoSize = true };
            b.Click += delegate
            {
                new CreateCSProductSelectDlg(products ? m_ProductCategory.Products : m_ProductCategory.Categories, products, name).ShowDialog();
            };
            return b;
        }

        /// <summary>Reads &lt;UDFs&gt;&lt;UDF Type="Products|Categories" Name="..."&gt;&lt;Value&gt;...&lt;/Value&gt;... from the server.</summary>
        private static ProductCategory LoadProductCategory()
        {
            // Empty sets are made up front, so a failed server call, or XML without a UDF of a
            // type, still leaves non-null sets for the pick buttons.
            ProductCategory pc = new ProductCategory { Products = new PCItemSet(null), Categories = new PCItemSet(null) };
            string xml = "";
            if (!new TalkToServer().GetProductsServicesXml(ref xml))
                return pc;
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities in the server's XML are not fetched.
            // Malformed XML makes LoadXml throw out of the constructor.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // A later UDF of the same Type replaces an earlier one, and UDFs of any other Type are
            // ignored.
            foreach (XmlElement udf in doc.GetElementsByTagName("UDF"))
            {
                if (udf.GetAttribute("Type") == "Products")
                {
                    pc.Products = new PCItemSet(udf);
                    pc.ProductsName = udf.GetAttribute("Name");
                }
                else if (udf.GetAttribute("Type") == "Categories")
                {
                    pc.Categories = new PCItemSet(udf);
                    pc.CategoriesName = udf.GetAttribute("Name");
                }
            }
            return pc;
        }
    }
}
