/*
 * Empty view type; all behaviour comes from BaseView.
 */
using UnityEngine;

public class GameView : BaseView {
}
