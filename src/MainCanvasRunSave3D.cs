/*
 * Runs the trains, stores and restores games, and builds the 3D scene. advanceTrain advances time
 * in steps given by advanceTrain_nextCount. Before each step, every train first settles pending
 * events through isTrainEvent and advanceTrain_event, which finds the next rail with
 * searchNextRail. A collision stops the clock and ends the call early. Saving writes the 56 arrays
 * listed by getSaveAry to a slot file; readSave uses the same list as a type template, and
 * continueGame installs the result. create3D builds the ground as 30×30 tiles of 8×8 cells that
 * setMapTyp3D recolours, plus the shared box and quad primitives.
 */
using System;
using System.IO;

// MainCanvas: 列車の運行、セーブとコンティニュー、3D の物体
internal partial class MainCanvas {
    // 列車を ms だけ進める。線路の端・分岐・ホーム・衝突を扱い、進めた時間を返す
    public int advanceTrain(int ms) {
        int done = 0;
        while (done < ms) {
            // Each train handles at most 4 events per pass, which bounds the work when one event
            // leads straight into another. A train still at an event after that is passed to
            // Train.setNonPlacement.
            for (int t = 0; t < Train.size(); t++) {
                for (int k = 0; k < 4 && this.isTrainEvent(t) != 0; k++) {
                    this.advanceTrain_event(t);
                }
                if (this.isTrainEvent(t) != 0) {
                    Train.setNonPlacement(t);
                }
            }
            // ev[0] is the time this step covered, limited by the time still left; the loop runs
            // until all of ms is used.
            int[] ev = this.advanceTrain_nextCount(ms - done);
            done = done + ev[0];
            int[] moved = Train.renewMYX();
            // Only trains reported by renewMYX are checked. The first collision sets m_sba[2] and
            // returns the time advanced so far, which can be less than ms.
            for (int k = 0; k < moved.Length; k++) {
                if (Train.checkCollision(moved[k]) != -1) {
                    this.m_sba[2] = 1;
                    this.putMsg(new J_String("Collision! The clock is stopped"), -1);
                    return done;
                }
            }
        }
        return done;
    }

    // 線路の端かホームに着いた列車 (停車中を除く)
    public byte isTrainEvent(int t) {
        byte r = 0;
        // An event needs a placed train with m_SP not negative, and its rail position m_aRP[t*2]
        // or m_NP at or below 0. advanceTrain_event makes m_SP negative for a stop, which keeps a
        // stopped train out.
        if (Train.isArrange(t) != 0 && Train.m_SP[t] >= 0 && (Train.m_aRP[t * 2] <= 0 || Train.m_NP[t] <= 0)) {
            r = 1;
        }
        return r;
    }

    public void advanceTrain_event(int n) {
        int n2 = n * 2;
        // A stop needs a form whose getDD is non-zero at the current timetable time and m_SP above
        // 0. With m_SP exactly 0 the rail or searchForm branch is taken instead.
        if (Train.m_NP[n] <= 0 && Train.m_NF[n] != -1 && Train.m_SP[n] > 0 && Form.getDD(Train.m_NF[n], this.getDiaTime()) != 0) {
            int fn = Train.m_NF[n];
            Train.arrive(n, this.getDiaRecordTime(), fn);
            this.trainGetOff(n, Form.m_st[fn]);
            // The dwell from getDD is multiplied by 60000 and negated: 2 gives m_SP = -120000.
            Train.m_SP[n] = -Form.getDD(fn, this.getDiaTime()) * 60000;
        }
        else if (Train.m_aRP[n2] <= 0) {
            // At the end of the rail, -2 from searchNextRail reverses the train, and any other
            // value moves it onto that rail.
            int next = this.searchNextRail(Train.m_aRN[n2]);
            if (next == -2) {
                Train.reverse(n);
            }
            else {
                Train.moveRail(n, next);
            }
        }
        else {
            // m_NP is reached, the rail continues and no stop applies, so Train.searchForm is
            // called.
            Train.searchForm(n);
        }
    }

    // 線路の先 (終点の向き): 行き止まりは -2、分岐ではダイヤで直進か分岐かを選ぶ
    public int searchNextRail(int nb) {
        // A direct connection found by Rail.searchNext on nb with bit 0x4000 flipped wins. Only
        // when there is none are the rail ends at nb's start point examined.
        int next = Rail.searchNext(nb ^ 0x4000);
        if (next != -1) {
            return next;
        }
        int[] yx = Rail.getStartYX(nb);
        int[] ends = Rail.searchRailEnd(yx);
        int straight = -1;
        int branch = -1;
        for (int i = 0; i < ends.Length; i++) {
            // Ends whose low 12 bits equal those of nb, or whose angle differs by more than 90,
            // are skipped. The smallest angle becomes straight and the next one branch, and a new
            // smallest pushes the old straight into branch. Differences of 0, 45 and 120 give
            // straight 0 and branch 45, and 120 is ignored.
            if ((ends[i] & 0x0fff) == (nb & 0x0fff) || Rail.diffAngle360(ends[i], nb) > 90) {
                continue;
            }
            if (straight == -1 || Rail.diffAngle360(ends[i], nb) < Rail.diffAngle360(straight, nb)) {
                branch = straight;
                straight = ends[i];
            }
            else if (branch == -1 || Rail.diffAngle360(ends[i], nb) < Rail.diffAngle360(branch, nb)) {
                branch = ends[i];
            }
        }
        int p = Bunki.searchIndex(yx);
        // The branch is taken only when one exists and a point at yx is not straight for the
        // timetable time. Otherwise the result is straight, or -2 when no end qualified.
        if (branch != -1 && p != -1 && Bunki.isStraight(p, this.getDiaTime()) == 0) {
            return branch;
        }
        return straight == -1 ? -2 : straight;
    }

    // 駅のまわりの家 (kind 0) か会社 (kind 1) の人が乗る。遠いほど少ない。16 分の 1 人の単位で返し、建物の out は人で数える
    public int takeTrain_main(int y, int x, int l, int kind) {
        int typ = this.getMapTyp(y, x);
        int level;
        // typ 9–20 is accepted for kind 0 and 21–32 for kind 1, and subtracting gives level 0–11:
        // typ 23 with kind 1 is level 2.
        if (kind == 0 && typ >= 9 && typ <= 20) {
            level = typ - 9;
        }
        else if (kind == 1 && typ >= 21 && typ <= 32) {
            level = typ - 21;
        }
        else {
            return 0;
        }
        // count becomes 0 when out reaches 100 or l reaches 16, and then out is left unchanged;
        // RND_get(32) only adds to the divisor of 128.
        int count = (100 - this.getBuildingOut(y, x)) * this.pow_2(level) * (16 - l) * 16 / (this.RND_get(32) + 128);
        if (count <= 0) {
            return 0;
        }
        // count >> 4 turns sixteenths into whole people before dividing by pow_2(level), and the
        // +1 makes every boarding raise out. For count 10, 10 >> 4 = 0 and out still grows by 1.
        this.addBuildingOut(y, x, (count >> 4) * 8 / this.pow_2(level) + 1);
        return count;
    }

    // セーブの 56 の記録 (setSaveAry の順)
    public MTP[] getSaveAry() {
        // This order is the file layout: saveGame writes and readSave reads in it, and
        // setSlotDates takes index 3 (m_la). Reordering or inserting entries changes how existing
        // files are read.
        J_String s = new J_String("RAIL");
        return new MTP[] {
            new MTP(s, this.m_sba), new MTP(s, this.m_swa), new MTP(s, this.m_sdwa), new MTP(s, this.m_la),
            new MTP(s, this.m_sbaMapTyp), new MTP(s, this.m_sbaMapVal), new MTP(s, Bunki.m_sbaDia), new MTP(s, Bunki.m_y),
            new MTP(s, Bunki.m_x), new MTP(s, Bunki.m_my), new MTP(s, Bunki.m_mx), new MTP(s, this.RndMap),
            new MTP(s, Station.m_Y), new MTP(s, Station.m_X), new MTP(s, Station.m_PDH), new MTP(s, Station.m_PDO),
            new MTP(s, Station.m_PLM), new MTP(s, Station.m_PTM), new MTP(s, Station.m_aSS), new MTP(s, Station.m_sName),
            new MTP(s, Train.m_n), new MTP(s, Train.m_aRN), new MTP(s, Train.m_aRP), new MTP(s, Train.m_NF),
            new MTP(s, Train.m_NP), new MTP(s, Train.m_aPaH), new MTP(s, Train.m_aPaO), new MTP(s, Train.m_SP),
            new MTP(s, Train.m_Typ), new MTP(s, Train.m_Clr), new MTP(s, Train.m_IncomeD), new MTP(s, Train.m_IncomeM),
            new MTP(s, Train.m_IncomeY), new MTP(s, Train.m_aMY), new MTP(s, Train.m_aMX), new MTP(s, Train.m_aRY),
            new MTP(s, Train.m_aRX), new MTP(s, this.BuyTrainClr), new MTP(s, Rail.m_iFY), new MTP(s, Rail.m_iFX),
            new MTP(s, Rail.m_iTY), new MTP(s, Rail.m_iTX), new MTP(s, Form.m_st), new MTP(s, Form.m_rail),
            new MTP(s, Form.m_rp), new MTP(s, Form.m_DD), new MTP(s, Form.m_my), new MTP(s, Form.m_mx),
            new MTP(s, StBuild.m_st), new MTP(s, StBuild.m_my), new MTP(s, StBuild.m_mx), new MTP(s, Building.m_type),
            new MTP(s, Building.m_my), new MTP(s, Building.m_mx), new MTP(s, Building.m_in), new MTP(s, Building.m_out)
        };
    }

    public static string getSavePath(int slot) {
        // Slot files sit in the application base directory, slot 2 giving save2.dat.
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "save" + slot + ".dat");
    }

    // セーブ (slot 2 は自動セーブ)
    public void saveGame(int slot, int mode) {
        // m_lSaveDT records the game time of this save.
        this.m_lSaveDT = this.m_la[0];
        // All records are serialized into memory first, so an exception during SPWrite leaves the
        // old file as it was.
        MemoryStream ms = new MemoryStream();
        DataOutputStream dos = new DataOutputStream(ms);
        MTP[] mtpa = this.getSaveAry();
        for (int i = 0; i < mtpa.Length; i++) {
            this.SPWrite(dos, mtpa[i]);
        }
        dos.close();
        File.WriteAllBytes(MainCanvas.getSavePath(slot), ms.ToArray());
    }

    // セーブを読む (無ければ null)
    public MTP[] readSave(int slot) {
        if (!File.Exists(MainCanvas.getSavePath(slot))) {
            return null;
        }
        MTP[] mtpa = this.getSaveAry();
        DataInputStream dis = new DataInputStream(new MemoryStream(File.ReadAllBytes(MainCanvas.getSavePath(slot))));
        for (int i = 0; i < mtpa.Length; i++) {
            MTP m = mtpa[i];
            // Each template entry becomes an empty array of the same element type (sbyte, short,
            // int, otherwise long). SPRead then fills new arrays, and live state is untouched
            // until setSaveAry.
            mtpa[i] = m.sb != null ? new MTP(null, new sbyte[0]) : m.sw != null ? new MTP(null, new short[0]) : m.sdw != null ? new MTP(null, new int[0]) : new MTP(null, new long[0]);
            this.SPRead(dis, mtpa[i]);
        }
        return mtpa;
    }

    public byte continueGame(int slot) {
        // The file is read before resetGame, so a missing slot returns 0 with the running game
        // unchanged.
        MTP[] mtpa = this.readSave(slot);
        if (mtpa == null) {
            return 0;
        }
        this.resetGame();
        // After the arrays are installed, setMapIdxAll and Train.resizeDia rebuild what depends on
        // them; startGame then sets the clock baselines and windows.
        this.setSaveAry(mtpa);
        this.setMapIdxAll();
        Train.resizeDia();
        this.m_lSaveDT = this.m_la[0];
        this.closeAll();
        this.startGame();
        return 1;
    }

    // タイトルのコンティニューに各スロットの日付を書く
    public void setSlotDates() {
        string[] name = { "Continue 1 ", "Continue 2 ", "Continue (auto) " };
        // Slots 0 to 2 go to menu rows 1 to 3, after New game. Only mtpa[3].sqw[0], the saved
        // m_la[0], is used, with "--" for an empty slot.
        for (int slot = 0; slot < 3; slot++) {
            MTP[] mtpa = this.readSave(slot);
            J_String s = new J_String("--");
            if (mtpa != null) {
                this.getTimeString(ref s, mtpa[3].sqw[0]);
            }
            TUWnd.setString(this.m_iWndTitleHajime, slot + 1, new J_String(name[slot] + s));
        }
    }

    // 3D の物体 (起動時に一度)
    public void create3D() {
        this.m_trans = new Transform();
        // The sea spans -4096 to 23552 on both axes at z -2, below the ground, which covers 0 to
        // 15360.
        this.m_prSea = this.createQuad(-4096, -4096, 15360 + 8192, 15360 + 8192, -2, 2113696);
        this.m_praGround = new Primitive[900];
        // 900 tiles form a 30×30 grid, each holding 64 quads for 8×8 cells of 64 units, so the
        // ground is 240×240 cells. For i = 31 and k = 9, x = (8 + 1)*64 = 576 and y = (8 + 1)*64 =
        // 576. Each quad takes 12 ints (4 corners × x, y, z) at offset k*12.
        for (int i = 0; i < 900; i++) {
            this.m_praGround[i] = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE | Primitive.NORMAL_PER_FACE, 64);
            int[] v = this.m_praGround[i].getVertexArray();
            for (int k = 0; k < 64; k++) {
                int x = (i % 30 * 8 + k % 8) * 64;
                int y = (i / 30 * 8 + k / 8) * 64;
                int[] q = { x, y, 0, x + 64, y, 0, x + 64, y + 64, 0, x, y + 64, 0 };
                Array.Copy(q, 0, v, k * 12, 12);
            }
            this.createNormalArray(this.m_praGround[i]);
        }
        this.m_praBuilding = new Primitive[48];
        this.m_graBuilding = new Group[24];
        // The 24 groups use the colours of types 9 to 32, the ranges takeTrain_main reads as homes
        // and companies. Height is 16 + (i % 12)*12, so i = 13 gives 28 with type 22's colour.
        for (int i = 0; i < 24; i++) {
            this.m_graBuilding[i] = this.createGroup_main(i, this.createBox(24, 24, 16 + i % 12 * 12), this.getMapClr(i + 9));
        }
        this.m_prPlatform = this.createPrimitive(this.createBox(30, 30, 8), 12599360, Primitive.PRIMITIVE_QUADS);
        this.m_prTrain = this.createPrimitive(this.createBox(32, 10, 12), 16711680, Primitive.PRIMITIVE_QUADS);
        // The rail quad is 64 long and 8 wide around its origin at z 1; the selection quad covers
        // one 64-unit cell at z 2.
        this.m_prRail = this.createQuad(-32, -4, 32, 4, 1, 12632256);
        this.m_prSelectRegion = this.createQuad(0, 0, 64, 64, 2, 6710886);
        this.m_prArrow = new Primitive(Primitive.PRIMITIVE_TRIANGLES, Primitive.COLOR_PER_FACE | Primitive.NORMAL_PER_FACE, 1);
        int[] a = { 48, 0, 4, -16, 16, 4, -16, -16, 4 };
        Array.Copy(a, this.m_prArrow.getVertexArray(), 9);
        this.m_prArrow.getColorArray()[0] = 16711680;
        this.createNormalArray(this.m_prArrow);
        // The cursor primitives get no vertices here.
        this.m_prCursorP = new Primitive(Primitive.PRIMITIVE_TRIANGLES, Primitive.COLOR_PER_FACE | Primitive.NORMAL_PER_FACE, 1);
        this.m_prCursorW = new Primitive(Primitive.PRIMITIVE_LINES, Primitive.NORMAL_NONE, 12);
    }

    public Primitive createQuad(int x0, int y0, int x1, int y1, int z, int clr) {
        Primitive p = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE | Primitive.NORMAL_PER_FACE, 1);
        // Corners run (x0,y0), (x1,y0), (x1,y1), (x0,y1) at one z, with one colour for the face.
        int[] q = { x0, y0, z, x1, y0, z, x1, y1, z, x0, y1, z };
        Array.Copy(q, p.getVertexArray(), 12);
        p.getColorArray()[0] = clr;
        this.createNormalArray(p);
        return p;
    }

    // 箱の上と 4 側面 (createPrimitive の形式: 頂点数, x, y, z, ...)
    public int[] createBox(int dx, int dy, int h) {
        // Each face is 4 followed by four x, y, z corners. dx and dy are half sizes, so
        // createBox(24, 24, h) is 48 wide. The top is at h and the sides run from 0 to h, with no
        // bottom face.
        return new int[] {
            4, -dx, -dy, h, dx, -dy, h, dx, dy, h, -dx, dy, h,
            4, -dx, -dy, 0, dx, -dy, 0, dx, -dy, h, -dx, -dy, h,
            4, dx, -dy, 0, dx, dy, 0, dx, dy, h, dx, -dy, h,
            4, dx, dy, 0, -dx, dy, 0, -dx, dy, h, dx, dy, h,
            4, -dx, dy, 0, -dx, -dy, 0, -dx, -dy, h, -dx, dy, h
        };
    }

    // 地面の 3D タイル (8x8 セル) の色を地図に合わせる
    public void setMapTyp3D(int y, int x) {
        // Before create3D has built the ground, map changes are not mirrored.
        if (this.m_praGround == null) {
            return;
        }
        // Cell (y, x) lives in tile y/8*30 + x/8 at colour y%8*8 + x%8, the layout create3D uses
        // for k: y = 10, x = 3 is tile 30, colour 19.
        this.m_praGround[y / 8 * 30 + x / 8].getColorArray()[y % 8 * 8 + x % 8] = this.getMapClr(this.getMapTyp(y, x));
    }
}
