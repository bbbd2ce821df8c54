// Stand-in for the MaterialUI plug-in (dialogs, lists and progress indicators): plain behaviours.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MaterialUI
{
    public class ImageData
    {
    }

    public enum MaterialIconEnum
    {
        MONETIZATION_ON
    }

    public static class MaterialIconHelper
    {
        public static ImageData GetIcon(MaterialIconEnum icon)
        {
            return new ImageData();
        }
    }

    public class MaterialDialog : MonoBehaviour
    {
        public bool isShown { get; protected set; }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Shows and hides at once by switching the object on or off, where MaterialUI's dialogs
        /// play an animation.
        /// </summary>
        public virtual void Show()
        {
            gameObject.SetActive(true);
            isShown = true;
        }

        public virtual void Hide()
        {
            isShown = false;
            gameObject.SetActive(false);
        }
    }

    public class ProgressIndicator : MonoBehaviour
    {
        public float currentProgress { get; private set; }

        /// <summary>
        /// The animated flag is ignored and the value is set at once; MaterialUI's indicator
        /// animates toward the value when asked to.
        /// </summary>
        public void SetProgress(float progress, bool animated = true)
        {
            currentProgress = progress;
        }
    }

    public class DialogProgress : MaterialDialog
    {
        public ProgressIndicator progressIndicator;
        public string bodyText;
        public string titleText;

        public void Initialize(string bodyText, string titleText, ImageData icon, bool startStationaryAtZero = true)
        {
            this.bodyText = bodyText;
            this.titleText = titleText;
            Initialize();
        }
    }

    public class OptionData
    {
        public string text;
        public ImageData imageData;
        public Action onOptionSelected;

        public OptionData(string text, ImageData imageData, Action onOptionSelected)
        {
            this.text = text;
            this.imageData = imageData;
            this.onOptionSelected = onOptionSelected;
        }
    }

    public class OptionDataList
    {
        public List<OptionData> options = new List<OptionData>();
    }

    public class DialogSimpleList : MaterialDialog
    {
        public OptionDataList optionDataList;
        private Action<int> onItemClick;

        public void Initialize(OptionDataList optionDataList, Action<int> onItemClick, string titleText, ImageData icon)
        {
            this.optionDataList = optionDataList;
            this.onItemClick = onItemClick;
            Initialize();
        }

        public void OnItemClick(int dataIndex)
        {
            Action selected = optionDataList.options[dataIndex].onOptionSelected;
            if (selected != null)
            {
                selected();
            }
            if (onItemClick != null)
            {
                onItemClick(dataIndex);
            }
            Hide();
        }
    }

    public static class DialogManager
    {
        public static T CreateCustomDialog<T>(string prefabPath) where T : MaterialDialog
        {
            return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabPath)).GetComponent<T>();
        }

        public static DialogSimpleList CreateSimpleList()
        {
            return new GameObject("DialogSimpleList").AddComponent<DialogSimpleList>();
        }
    }
}
