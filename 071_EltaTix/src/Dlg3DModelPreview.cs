/*
 * Shows a floating dialog that previews the selected 3D item from a fixed set of view angles.
 * Entering the dialog attaches a handler to each thumbnail, subscribes to snapshot, state, removal
 * and selection events, and sizes the label. Opening the list clones the model onto the snapshot
 * layer. A coroutine then turns the clone through each angle, one per frame, recording each
 * rotation and requesting a snapshot, and the completion event crops each picture into the
 * thumbnail at the current index. Hovering a thumbnail turns the real model to the recorded
 * rotation, leaving restores it, and clicking records an undo step and closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.Model;
using PriviZo.Snapshot;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
  [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlg3dmodelpreview.ab")]
  public class Dlg3DModelPreview : DlgBase, IModal
  {
    /// <summary>
    /// Thumbnail images in child order; the snapshot taken while snapshotIndex is i is shown in
    /// entry i.
    /// </summary>
    private List<Image> listImages = new List<Image>();

    private ItemModel previewModel = null;
    /// <summary>
    /// Rotations the clone reached for each angle, in angle order; cleared by StartSnapshot and
    /// refilled one entry per frame by DoSnapshot.
    /// </summary>
    private List<Quaternion> quaternions = new List<Quaternion>();

    /// <summary>
    /// Euler offsets applied to the clone's origin rotation, matched by position with viewTips;
    /// both arrays hold 18 entries.
    /// </summary>
    private Vector3[] angles = new Vector3[]
    {
      new Vector3(0, 0, 0), new Vector3(0, 180, 0), new Vector3(0, -90, 0), new Vector3(0, 90, 0),
      new Vector3(-90, 0, 0), new Vector3(90, 0, 0), new Vector3(-45, 0, 0), new Vector3(45, 0, 0),
      new Vector3(45, 180, 0), new Vector3(-45, 180, 0), new Vector3(0, -90, 45), new Vector3(0, 90, -45),
      new Vector3(0, -90, -45), new Vector3(0, 90, 45), new Vector3(-30, -45, 30), new Vector3(-30, 45, -30),
      new Vector3(30, 225, 30), new Vector3(30, 135, -30),
    };

    private string modelTip = MultiLanguageDef.ThreeDModelView;
    /// <summary>
    /// Hover tips for the thumbnails, in the same order as angles.
    /// </summary>
    private string[] viewTips =
    {
      MultiLanguageDef.DefaultView,
      MultiLanguageDef.BackView,
      MultiLanguageDef.LeftView,
      MultiLanguageDef.RightView,
      MultiLanguageDef.TopView,
      MultiLanguageDef.BottomView,
      MultiLanguageDef.TopForwardView,
      MultiLanguageDef.BottomForwarView,
      MultiLanguageDef.TopBackView,
      MultiLanguageDef.BottomBackView,
      MultiLanguageDef.TopLeftView,
      MultiLanguageDef.TopRightView,
      MultiLanguageDef.BottomLeftView,
      MultiLanguageDef.BottomRightView,
      MultiLanguageDef.TopForwardLeftView,
      MultiLanguageDef.TopForwardRightView,
      MultiLanguageDef.TopBackLeftView,
      MultiLanguageDef.TopBackRightView,
    };

    private Button btnSpreadViewList;
    private GameObject modelCopy = null;
    private Coroutine coroutineSnapshot = null;
    /// <summary>
    /// -1 before any capture, then the angle being captured; once it reaches angles.Length - 1,
    /// reopening the list does not capture again.
    /// </summary>
    private int snapshotIndex = -1;
    private Text text;
    private ScrollRect scrollRectViewList;
    /// <summary>
    /// Root rotation taken in SetPreviewModel and restored whenever the pointer leaves a thumbnail.
    /// </summary>
    private Quaternion orgQuaternionPreviewModel;

    protected override void OnEnter()
    {
      base.OnEnter();
      this.IsAutoClose = true;
      // The button sits on the dialog root, so clicking the dialog toggles the view list.
      this.btnSpreadViewList = this.transform.GetComponent<Button>();
      this.btnSpreadViewList.onClick.AddListener(this.OnBtnSpreadViewListClick);

      MouseHoverTip.AddMouseHoverTip(this.gameObject, this.modelTip, TextAnchor.MiddleLeft, true);

      this.scrollRectViewList = this.transform.Find("Scroll View").GetComponent<ScrollRect>();
      // The list starts hidden, and snapshots are only taken when it is first opened.
      this.scrollRectViewList.gameObject.SetActive(false);
      var contetTransform = this.scrollRectViewList.transform.Find("Viewport/Content");
      if (contetTransform != null)
      {
        var nCount = contetTransform.childCount;
        for (int i = 0; i < nCount; ++i)
        {
          var imgTransformChild = contetTransform.GetChild(i);
          // Each child gets a handler carrying its position, which later indexes quaternions and
          // listImages.
          var previewItemHandler = imgTransformChild.AddComponent<PreviewItemHandler>();
          previewItemHandler.SetIndex(i);
          previewItemHandler.onPointerEnter = this.OnPreivewItemEnter;
          previewItemHandler.onPointerExit = this.OnPreviewItemExit;
          previewItemHandler.onPointerClick = this.OnPreviewItemClick;

          // Children beyond the number of tips get no hover tip.
          if (i < this.viewTips.Length)
          {
            MouseHoverTip.AddMouseHoverTip(imgTransformChild.gameObject, viewTips[i], TextAnchor.MiddleLeft, true);
          }

          var img = imgTransformChild.Find("Image").GetComponent<Image>();
          if (img != null)
          {
            this.listImages.Add(img);
          }
        }
      }

      // Each subscription here is removed in OnExit; the two lists must stay paired.
      SnapshotManager.Instance.OnSnapshotCompeleted += this.Instance_OnSnapshotCompeleted;
      PPTStateManager.Instance.OnStateTransitionChanged += this.OnStateTransition;
      FileManager.Instance.OnItemRemoved += this.Instance_OnItemRemoved;
      BasicOperation.SelectionManager.Instance.RegisterSelectionListChangeListener(this.OnItemSelectChanged);

      this.RegisterModal();
      this.text = this.transform.Find("Text").GetComponent<Text>();
      // Resizes the label to the preferred size of its current text, measured with the screen size
      // as the available space.
      TextGenerator _txtGenerator = new TextGenerator();
      TextGenerationSettings _txtGenerationSetting = this.text.GetGenerationSettings(new Vector2(Screen.width, Screen.height));
      float txtPreferredWidth = _txtGenerator.GetPreferredWidth(this.text.text, _txtGenerationSetting);
      float txtPreferredHeight = _txtGenerator.GetPreferredHeight(this.text.text, _txtGenerationSetting);
      this.text.rectTransform.sizeDelta = new Vector2(txtPreferredWidth, txtPreferredHeight);
    }

    protected override void OnExit()
    {
      base.OnExit();
      // Destroys any clone and stops the capture before the event handlers are unhooked.
      this.StopSnapshot();
      SnapshotManager.Instance.OnSnapshotCompeleted -= this.Instance_OnSnapshotCompeleted;
      PPTStateManager.Instance.OnStateTransitionChanged -= this.OnStateTransition;
      FileManager.Instance.OnItemRemoved -= this.Instance_OnItemRemoved;
      BasicOperation.SelectionManager.Instance.RemoveSelectionLister(this.OnItemSelectChanged);
      this.UnregisterModal();
    }

    private void OnBtnSpreadViewListClick()
    {
      var active = this.scrollRectViewList.gameObject.activeSelf;
      if (active)
      {
        // Closing the list abandons a capture in progress; thumbnails and rotations already
        // gathered are kept.
        this.StopSnapshot();
        this.scrollRectViewList.gameObject.SetActive(false);
      }
      else
      {
        // A restart clears quaternions and recaptures every angle from the first.
        if (this.snapshotIndex != this.angles.Length - 1)
        {
          this.StartSnapshot();
        }
        this.scrollRectViewList.gameObject.SetActive(true);
      }
    }

    private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
    {
      // Closes only when the removal is in the current file and includes the previewed model.
      if (e.File == FileManager.Instance.CurrentFile)
      {
        if (e.Items.Contains(this.previewModel))
        {
          UIManager.Instance.Close(this);
        }
      }
    }

    private void OnItemSelectChanged(object sender, System.EventArgs e)
    {
      // The dialog stays open only if exactly one object is selected and it maps to the previewed
      // model; a null, empty or multiple selection closes it.
      bool bShouldClose = true;
      List<GameObject> listGameObjectSeleted = BasicOperation.SelectionManager.Instance.SelectedGameObjectList;
      if (listGameObjectSeleted != null && listGameObjectSeleted.Count == 1)
      {
        BaseInstance dataSelected = FileManager.Instance.GetItem(listGameObjectSeleted[0]);
        if (dataSelected != null && dataSelected == this.previewModel)
        {
          bShouldClose = false;
        }
      }

      if (bShouldClose)
      {
        UIManager.Instance.Close(this);
      }
    }

    private void OnStateTransition(object sender, StateTransitionEventArgs e)
    {
      UIManager.Instance.Close(this);
    }


    public void SetPreviewModel(ItemModel model)
    {
      // Must be set before the list is opened, because StartSnapshot and the hover handlers read
      // it.
      this.previewModel = model;
      if (this.previewModel.Root != null)
      {
        orgQuaternionPreviewModel = this.previewModel.Root.transform.localRotation;
      }
    }

    public void SetPosition()
    {
      // Places the dialog at the mouse, rounded to whole units and raised by 5; a mouse at (100.4,
      // 200.6) gives (100, 206).
      var pos = Input.mousePosition;
      pos.x = Mathf.RoundToInt(pos.x);
      pos.y = Mathf.RoundToInt(pos.y + 5);
      (this.transform as RectTransform).anchoredPosition3D = pos;
    }

    private void RotatePreviewModel(int index)
    {
      if (this.previewModel != null && this.previewModel.Root != null)
      {
        // Hovering a thumbnail whose angle has not been captured yet leaves the model unchanged.
        if (index < this.quaternions.Count && this.quaternions[index] != null)
        {
          this.previewModel.Root.transform.localRotation = this.quaternions[index];
        }
      }
    }

    private void OnPreviewItemClick(PreviewItemHandler handler)
    {
      if (handler != null)
      {
        int index = handler.GetIndex();
        this.RotatePreviewModel(index);

        // The undo step takes the item data's stored position, rotation, scale and size as the
        // before state and the root transform's current values, with the rotation just applied, as
        // the after state.
        if (this.previewModel != null && this.previewModel.Root != null)
        {
          float orgWidth = this.previewModel.Data.Width;
          float orgHeigh = this.previewModel.Data.Height;
          // For a UI root the after size comes from its rect; otherwise the stored data size is
          // reused.
          if (this.previewModel.Root.transform is RectTransform)
          {
            orgWidth = (this.previewModel.Root.transform as RectTransform).rect.width;
            orgHeigh = (this.previewModel.Root.transform as RectTransform).rect.height;
          }

          UndoRedoItemModify undoRedoItemModify = new UndoRedoItemModify(FileManager.Instance.CurrentFile,
                  FileManager.Instance.CurrentFile.CurrentPage,
                  this.previewModel,
                  this.previewModel.Data.LocalPosition,
                  this.previewModel.Data.LocalRotation,
                  this.previewModel.Data.LocalScale,
                  this.previewModel.Data.Width,
                  this.previewModel.Data.Height,
                  this.previewModel.Root.transform.localPosition,
                  this.previewModel.Root.transform.localEulerAngles,
                  this.previewModel.Root.transform.localScale,
                  orgWidth,
                  orgHeigh);
          PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(undoRedoItemModify);
        }
      }
      // Closes even when no handler is given, so the chosen rotation is kept and the exit handler
      // cannot undo it.
      UIManager.Instance.Close(this);
    }

    private void OnPreviewItemExit()
    {
      if (this.previewModel != null && this.previewModel.Root != null)
      {
        // Hover rotations are temporary; only a click keeps one.
        this.previewModel.Root.transform.localRotation = this.orgQuaternionPreviewModel;
      }
    }

    private void OnPreivewItemEnter(PreviewItemHandler handler)
    {
      if (handler != null)
      {
        int index = handler.GetIndex();
        this.RotatePreviewModel(index);
      }
    }

    private void StopSnapshot()
    {
      // Does nothing when neither a clone nor a coroutine exists, so the toggle and OnExit can
      // both call it.
      if (this.modelCopy != null)
      {
        DestroyImmediate(this.modelCopy);
        this.modelCopy = null;
      }
      if (this.coroutineSnapshot != null)
      {
        this.StopCoroutine(this.coroutineSnapshot);
        this.coroutineSnapshot = null;
      }
    }

    private void StartSnapshot()
    {
      this.StopSnapshot();
      if (this.previewModel != null && this.previewModel.Root != null)
      {
        this.quaternions.Clear();

        // The clone is placed under the same parent and reset to the model's origin scale,
        // rotation and a zero position, so the thumbnails do not depend on the user's current
        // edits.
        this.modelCopy = Instantiate(this.previewModel.Root);
        this.modelCopy.name = "TempModel";
        this.modelCopy.transform.SetParent(this.previewModel.Root.transform.parent);
        this.modelCopy.transform.localScale = this.previewModel.ItemModelData.originLocalScale;
        this.modelCopy.transform.localPosition = Vector3.zero;
        this.modelCopy.transform.localRotation = this.previewModel.ItemModelData.originQua;
        // Moves the clone onto the snapshot layer, which is the only layer the capture camera
        // renders.
        LayerUtility.SetLayer(this.modelCopy.transform, LayerId.SnapshotLayer, true);

        this.coroutineSnapshot = StartCoroutine(this.DoSnapshot());
      }
    }

    private IEnumerator DoSnapshot()
    {
      // Lets one frame pass after the clone is created before any capture.
      yield return null;
      if (this.modelCopy != null)
      {
        // Copies the main camera's pose and projection, but uses a solid-colour clear and a mask
        // holding only the snapshot layer's bit.
        CameraInfo cameraInfo = new CameraInfo();
        cameraInfo.position = CameraManager.MainCamera.gameObject.transform.position;
        cameraInfo.rotation = CameraManager.MainCamera.gameObject.transform.rotation;
        cameraInfo.rect = CameraManager.MainCamera.rect;
        cameraInfo.orthographic = CameraManager.MainCamera.orthographic;
        cameraInfo.clearFlags = CameraClearFlags.SolidColor;
        cameraInfo.orthographicSize = CameraManager.MainCamera.orthographicSize;
        cameraInfo.nearClipPlane = CameraManager.MainCamera.nearClipPlane;
        cameraInfo.farClipPlane = CameraManager.MainCamera.farClipPlane;
        cameraInfo.fieldOfView = CameraManager.MainCamera.fieldOfView;
        cameraInfo.cullingMask = 1 << LayerId.SnapshotLayer;

        var originRatation = this.modelCopy.transform.localRotation;
        for (int i = 0; i < this.angles.Length; ++i)
        {

          this.snapshotIndex = i;

          // Each angle starts again from the origin rotation, so the offsets do not build on each
          // other; Rotate works in local space by default.
          this.modelCopy.transform.localRotation = originRatation;
          this.modelCopy.transform.Rotate(this.angles[i]);
          // The clone shares the model's parent, so this local rotation can later be applied
          // directly to the real root.
          this.quaternions.Add(this.modelCopy.transform.localRotation);
          // The completion handler uses snapshotIndex to pick the thumbnail, so the picture goes
          // to the right slot only if the event for angle i comes before the next pass sets i + 1.
          SnapshotManager.Instance.SnapshotGameObjectImmediately(this.modelCopy, cameraInfo, 0, 0);

          yield return null;
        }


        // snapshotIndex stays at the last angle here, which stops the toggle from capturing again.
        DestroyImmediate(this.modelCopy);
        this.modelCopy = null;

      }
      yield return null;
    }

    private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
    {
      if (e.Target is GameObject)
      {
        // Snapshots of any other target are ignored.
        if (e.Target as GameObject == this.modelCopy)
        {
          float posX = 0;
          float posY = 0;

          float width = 300;
          float height = 300;

          if (e.Texture.width < width)
          {
            width = e.Texture.width;
          }
          else
          {
            // Centres a 300 by 300 crop; for a 1920 by 1080 texture, posX = 1920 - 300 - 1620 / 2
            // = 810 and posY = 1080 - 300 - 780 / 2 = 390.
            posX = e.Texture.width - width - (e.Texture.width - width) / 2;
          }

          if (e.Texture.height < height)
          {
            height = e.Texture.height;
          }
          else
          {
            posY = e.Texture.height - height - (e.Texture.height - height) / 2;
          }

          Rect rect = new Rect(posX, posY, width, height);

          Sprite sprite = Sprite.Create(e.Texture, rect, new Vector2(0.5f, 0.5f));

          if (this.snapshotIndex >= 0 && this.snapshotIndex < this.listImages.Count)
          {
            this.listImages[this.snapshotIndex].sprite = sprite;
          }
        }
      }

    }

    public void RegisterModal()
    {
      // Called from OnEnter and paired with UnregisterModal in OnExit.
      ModalProxy.Instance.RegisterModal(this);
    }

    public void UnregisterModal()
    {
      ModalProxy.Instance.UnregisterModal(this);
    }
  }
  /// <summary>
  /// Passes pointer events on a thumbnail to the dialog's callbacks; the click and enter callbacks
  /// receive the handler so the dialog can read its index, and the exit callback gets no argument.
  /// </summary>
  class PreviewItemHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
  {
    public UnityAction<PreviewItemHandler> onPointerClick;
    public UnityAction<PreviewItemHandler> onPointerEnter;
    public UnityAction onPointerExit;

    /// <summary>
    /// Stays 1 until SetIndex is called.
    /// </summary>
    private int index = 1;


    public void OnPointerClick(PointerEventData eventData)
    {
      if (this.onPointerClick != null)
      {
        this.onPointerClick(this);
      }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      if (this.onPointerEnter != null)
      {
        this.onPointerEnter(this);
      }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      if (this.onPointerExit != null)
      {
        this.onPointerExit();
      }
    }

    public void SetIndex(int index)
    {
      this.index = index;
    }

    public int GetIndex()
    {
      return this.index;
    }
  }
}
