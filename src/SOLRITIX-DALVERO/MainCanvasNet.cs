using System;

// MainCanvas の残り半分: ネット (ログイン、ランキング、ネットセーブ) とゲームの終わり
internal partial class MainCanvas {
    public void login() {
        this.putMsg("Not available yet");
    }

    public void showRanking() {
        this.putMsg("Not available yet");
    }

    public void saveGameNet() {
        this.putMsg("Not available yet");
    }

    public void endGame() {
        this.m_iState = 12;
        this.repaint();
    }

    public void runRank() {
    }

    public void runEntry() {
    }

    public void runRankResult() {
    }
}
