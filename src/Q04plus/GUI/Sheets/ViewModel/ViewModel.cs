/*
 * Base grid view-model. It holds the single model object a sheet edits, offers typed access to it,
 * and defines the category labels and orders shared by the derived view-models.
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class ViewModel
    {
        protected Model.Model m_model;

        protected const string CQCommsSettingsLabel = "Timing Settings";
        protected const int CQCommsSettingsCategoryOrder = 2;

        protected const string PollSettingsLabel = "Timing Settings";
        protected const int PollSettingsCategoryOrder = 2;

        protected const string ConfigurationCategoryName = "\tConfiguration";
        protected const int ConfigurationCategoryOrder = 1;

        public ViewModel()
        {
        }

        /// <summary>
        /// Returns null both when no model is set and when the model is not a T.
        /// </summary>
        public T GetModel<T>() where T : Model.Model
        {
            if(m_model == null)
            {
                return null;
            }

            return m_model as T;
        }

        /// <summary>
        /// Data that is not a T sets the model to null, clearing the previous model.
        /// </summary>
        public void SetModel<T>(object data) where T : Model.Model
        {
            T model = data as T;
            m_model = model;
        }

        /// <summary>
        /// Hidden so the grid never shows the model object itself as a row.
        /// </summary>
        [Browsable(false)]
        public Model.Model Model
        {
            get { return m_model; }
            set { m_model = value; }
        }
    }
}
