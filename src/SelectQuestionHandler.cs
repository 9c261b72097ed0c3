/*
 * A single call that takes a selected question index and returns a bool.
 */
using UnityEngine;

public interface SelectQuestionHandler {
    bool DoPlayQuestionAudio(int questionIndex);
}
